/*
 * Represents one map tile: it adds itself to a shared global block list when built, holds its
 * solidity, ladder, door, bonus and layer settings, and draws itself each frame. The constructor
 * derives the ladder side and the starting frame from the block code and turns the layer number
 * into a draw depth. Draw first refreshes the frame or depth from global animation and lever
 * state, then cuts one square from a horizontal texture strip and draws it shifted by the camera.
 * Clone makes a shallow copy and deep-copies only the editor helper.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#nullable disable

namespace ZenleMex
{
    /// <summary>
    /// Game Block (passable, passable on top, solid)
    /// </summary>
    public class CGameBlock : ICloneable, ICanDrawItself
    {
        public EBlockCode Code;
        public int BlockLayer = 1;
        /// <summary>
        /// Casts to and from BonusCode, so both properties read and write the same stored value,
        /// matched by the enums' underlying integers.
        /// </summary>
        public EEditorBonusCode EditorBonusCode
        {
            get => (EEditorBonusCode)BonusCode;
            set => BonusCode = (ESpriteCode)value;
        }
        public bool SectionColorDependent;
        public string ImageFileName;
        public ESolid IsSolid;
        public object EditorImage;  // save picture loaded by editor here
        public ICloneable EditorHelper;
        public Texture2D Texture2D;
        public int TextureFrame;
        public int BlockX;
        public int BlockY;
        public Rectangle Rectangle;
        public bool IsBreakable;
        public bool IsMobilePlatformPath;
        public bool IsDoor;
        public bool IsSaveDoor;
        public ELadder IsLadder;
        public float Depth;
        public string DoorDestination = "";
        public string DoorName = "";
        public ESpriteCode BonusCode = ESpriteCode.BonusChip;
        public bool PIsRefuelingPoint;
        public bool IsRefuelPoint 
        {
            get => PIsRefuelingPoint;
            set => PIsRefuelingPoint = value;
        }

        private bool PBonusGoRight = true;
        public bool BonusGoRight
        {
            get => PBonusGoRight;
            set => PBonusGoRight = value;
        }

        public bool Visible = true;

        public CGameBlock(EBlockCode Code, string ImageFileName, ESolid Solid, bool IsBreakable, bool IsMobilePlatformPath, bool IsDoor, int BlockLayer)
        {
            // Added before any field is set. Clones made with MemberwiseClone skip the
            // constructor, so they are not added to this list.
            GameElements.GameBlocksList.Add(this);
            this.Code = Code;
            this.ImageFileName = ImageFileName;
            IsSolid = Solid;
            this.IsBreakable = IsBreakable;
            this.IsMobilePlatformPath = IsMobilePlatformPath;
            this.IsDoor = IsDoor;
            this.BlockLayer = BlockLayer;
            // A question block starts at frame 1, and Draw keeps animating it only while its frame
            // is not 0.
            if (Code == EBlockCode.LadderLeft || Code == EBlockCode.LadderLeftOnlyTop)
                IsLadder = ELadder.LadderLeft;
            else if (Code == EBlockCode.LadderRight || Code == EBlockCode.LadderRightOnlyTop)
                IsLadder = ELadder.LadderRight;
            else if (Code == EBlockCode.QuestionBlock)
                TextureFrame = 1;

            // A layer outside 0 to 2 leaves Depth at its default of 0.
            switch (BlockLayer)
            {
                case 0: Depth = Constants.DEPTHLAYER0; break; // Displayed behind backwall
                case 1: Depth = Constants.DEPTHLAYER1; break; // Displayed before backwall, behind player
                case 2: Depth = Constants.DEPTHLAYER2; break; // Displayed before player, drawn at last
            }

        }

        public CGameBlock(EBlockCode Code, string ImageFileName, ESolid Solid, bool IsBreakable, bool IsMobilePlatformPath, bool IsDoor, int BlockLayer, float Depth)
            : this(Code, ImageFileName, Solid, IsBreakable, IsMobilePlatformPath, IsDoor, BlockLayer)
        {
            // Runs after the chained constructor, so this depth replaces the one chosen from the
            // layer.
            this.Depth = Depth;
        }

        public object Clone()
        {
            // The texture, editor image and other references stay shared with the original. Only
            // EditorHelper is cloned, so changing it on the copy does not touch the source block.
            var o = (CGameBlock)MemberwiseClone();
            if (EditorHelper != null) 
                o.EditorHelper = (ICloneable)EditorHelper.Clone();

            return o;
        }

        public void Draw(SpriteBatch SpriteBatch, int CameraX, int CameraY)
        {
            // dynamic block graphic effects
            switch (Code)
            {
                case EBlockCode.BeltRLeft:
                case EBlockCode.BeltRCenter:
                case EBlockCode.BeltRRight:
                    TextureFrame = Globals.BeltTextureFrame;
                    break;
                case EBlockCode.BeltLLeft:
                case EBlockCode.BeltLCenter:
                case EBlockCode.BeltLRight:
                    // Left-moving belts play the strip in reverse, for example a global belt frame
                    // of 2 shows frame 3.
                    TextureFrame = 5 - Globals.BeltTextureFrame;
                    break;

                case EBlockCode.QuestionBlock:
                    if (TextureFrame != 0)
                        TextureFrame = Globals.QuestionBlockTextureFrame;
                    break;

                case EBlockCode.Lava:
                // Lava moves to a separate depth while darkness is on.
                case EBlockCode.LavaAnimation: Depth = Globals.Darkness ? Constants.DEPTHLAVAINDARKNESS : Constants.DEPTHWATERANDLAVA; break;

                // A lever that is on shows frame 0, and one that is off shows frame 1.
                case EBlockCode.LeverBlockRed: TextureFrame = Globals.LeverRedOn ? 0 : 1; break;
                case EBlockCode.LeverBlockGreen: TextureFrame = Globals.LeverGreenOn ? 0 : 1; break;
                case EBlockCode.LeverBlockYellow: TextureFrame = Globals.LeverYellowOn ? 0 : 1; break;
            }


            Rectangle SourceRectangle;
            if (Code == EBlockCode.WaterAnimation || Code == EBlockCode.LavaAnimation)
            {
                Globals.LevelBlocksFilter(BlockLayer, BlockX, BlockY - 1);
                // Here the shared animation value is used directly as a pixel offset into the
                // strip, not as a frame index.
                SourceRectangle = new Rectangle(Globals.WaterAndLavaAnimation, 0, Constants.BlockSize, Constants.BlockSize);
            }
            else
            {
                // Frame n starts at x = n * BlockSize, for example frame 2 starts at 2 *
                // BlockSize.
                SourceRectangle = new Rectangle(Constants.BlockSize * TextureFrame, 0, Constants.BlockSize, Constants.BlockSize);
            }
            // Hidden blocks still get the frame and depth updates above but are not drawn.
            if (Visible)
                SpriteBatch.Draw(
                    Texture2D,
                    new Rectangle(Rectangle.X - CameraX, Rectangle.Y - CameraY, Constants.BlockSize, Constants.BlockSize), SourceRectangle, Color.White, 0, new Vector2(0, 0), SpriteEffects.None, Depth);
        }
    }

}
