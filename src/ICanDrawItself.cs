/*
 * Contract for types that draw themselves with a SpriteBatch, given the camera X and Y.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZenleMex
{
    interface ICanDrawItself
    {
        void Draw(SpriteBatch SpriteBatch, int CameraX, int CameraY);
    }
}
