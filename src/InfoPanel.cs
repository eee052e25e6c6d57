/*
 * Shows one centred image at a time, chosen from a set loaded per enum member, and fades it in and
 * out. LoadContent must run before Show. Update steps the opacity toward 255 while enabled, or
 * toward 0 after Hide, and Draw does nothing at opacity 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Reflection;

namespace ZenleMex
{
   public class InfoPanel
   {
      private static Texture2D Texture;
      private static int OpacityLevel;
      public static bool Enabled;
      private static SortedList<EInfoPanelBitmap, Texture2D> Textures;

      public static void Show(EInfoPanelBitmap InfoPanelBitmap)
      {
         if (Enabled) return;

         if (Textures.ContainsKey(InfoPanelBitmap))
         {
            Texture = Textures[InfoPanelBitmap];
            Enabled = true;
         }
      }

      public static void Hide()
      {
         Enabled = false;
      }

      public static void Update()
      {
         // Moves 8 per call, so a full fade takes 32 calls, since 255 divided by 8 is 31.875.
         if (!Enabled && OpacityLevel >= 0)
         {
            OpacityLevel -= 8;
            if (OpacityLevel <= 0)
            {
               OpacityLevel = 0;
            }                  
         }
         else
         {
            OpacityLevel += 8;
            if (OpacityLevel > 255)
            {
               OpacityLevel = 255;
            }
         }
      }

		public static void Draw(SpriteBatch DrawSpriteBatch)
      {
         // Texture keeps the last image after Hide, so the fade-out still draws it.
         if (OpacityLevel <= 0) return;

         Color DrawColor = new Color(Color.White, (byte)OpacityLevel);
			DrawSpriteBatch.Draw(Texture, new Vector2((Constants.ScreenWidth - Texture.Width) / 2, (Constants.ScreenHeight - Texture.Height) / 2), null,
				DrawColor, 0, new Vector2(0, 0), 1, SpriteEffects.None, Constants.DEPTHINFOPANEL);
		}

      public static void LoadContent(ContentManager Content)
      {
         Textures = new SortedList<EInfoPanelBitmap, Texture2D>();
         foreach (FieldInfo FI in typeof(EInfoPanelBitmap).GetFields())
         {
            // IsLiteral keeps only the enum's constants, and each member's name serves as the
            // content asset name.
            if (FI.IsLiteral)
            {
               Textures.Add((EInfoPanelBitmap)FI.GetValue(null), Content.Load<Texture2D>(FI.Name));
            }
         }

      }

      public static void Initialize()
      {
         Enabled = false;
         OpacityLevel = 0;
      }
   }

}
