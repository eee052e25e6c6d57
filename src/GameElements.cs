/*
 * Builds the game's static catalogue of block and sprite definitions, looks definitions up by enum
 * code, and groups them into categories for the level editor. DefineElements only calls the
 * CGameBlock and CGameSprite constructors and discards each result. Everything else here reads
 * GameBlocksList and GameSpritesList, which no code in this class adds to directly. The two
 * lookups try five recent slots, then scan the matching list and push the scan's result into the
 * slots. OrganizeElementsForLevelEditor rebuilds both editor dictionaries from the lists by code
 * range; until it runs, those dictionaries are null.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace ZenleMex
{
    /// <summary>
    /// Every member is static and there is no instance state, so all callers share the same two
    /// lists, the ten recent slots and the two editor dictionaries.
    /// </summary>
    public class GameElements
    {
        /// <summary>
        /// GetGameBlockByCode searches this list and OrganizeElementsForLevelEditor groups it. Both
        /// walk it in list order. When two entries share a code, the lookup always returns the
        /// earlier one and never the later one. The editor grouping also keeps this order inside
        /// each category it fills.
        /// </summary>
        public static List<CGameBlock> GameBlocksList = new List<CGameBlock>();
      
        // Un par de bloques utilizados recientemente para acelarar un poco el proceso de busqueda en la lista cada vez que sea preciso saber a que bloque que pertenece el código
        public static CGameBlock RecentBlock1;
        /// <summary>
        /// Slot 1 holds the result of the latest lookup that had to scan and slot 5 the oldest; a
        /// hit never reorders them. These block slots are public, so other code can set or clear
        /// them. A lookup returns any non-null slot with the requested code without checking that
        /// the object is still in GameBlocksList, so code that replaces the list contents also has
        /// to clear these slots.
        /// </summary>
        public static CGameBlock RecentBlock2;
        public static CGameBlock RecentBlock3;
        public static CGameBlock RecentBlock4;
        public static CGameBlock RecentBlock5;
        
        /// <summary>
        /// GetGameSpriteByCode and OrganizeElementsForLevelEditor read this list the same way as
        /// GameBlocksList. The first match by code wins, and list order sets the order inside each
        /// editor sprite category.
        /// </summary>
        public static List<CGameSprite> GameSpritesList = new List<CGameSprite>();

        // Un par de sprites utilizados recientemente para acelarar un poco el proceso de busqueda en la lista cada vez que sea preciso saber a que sprite que pertenece el código
        private static CGameSprite RecentSprite1;
        /// <summary>
        /// This uses the same slot scheme as the block slots, but the fields are private, so only
        /// GetGameSpriteByCode changes them. An entry stays cached even if GameSpritesList is later
        /// cleared or refilled, because nothing in this class resets these fields.
        /// </summary>
        private static CGameSprite RecentSprite2;
        private static CGameSprite RecentSprite3;
        private static CGameSprite RecentSprite4;
        private static CGameSprite RecentSprite5;
               
        // Preselección de objetos del juego para que se muestren mejor organizados en el editor de mapas
        public static Dictionary<string, List<CGameBlock>> EditorBlocksDicctionary = null;
        /// <summary>
        /// Both editor dictionaries start null and only OrganizeElementsForLevelEditor creates
        /// them, so indexing one before that call throws NullReferenceException. Each call assigns
        /// brand-new dictionaries, so calling it again does not pile duplicate entries onto the old
        /// lists.
        /// </summary>
        public static  Dictionary<string, List<CGameSprite>> EditorSpritesDicctionary = null;        
        
        /// <summary>
        /// Returns null for None, and also for any code with no entry in GameBlocksList. The
        /// recent-block slots are checked before the full list is scanned.
        /// </summary>
        public static CGameBlock GetGameBlockByCode(EBlockCode Code) // Devuelve el objeto bloque correspondiente a un código dado
        {
            // None returns before the cache, so it never takes a recent slot.
            if (Code == EBlockCode.None)
            {
                return null;
            }
            else
            { // comprueba primero si se trata de un de los bloque recientemente utilizados ( más rapido)
                // This stays null when neither a slot nor the scan matches. That null is what the
                // method returns, and it is also what gets pushed into slot 1.
                CGameBlock ObjectToGive = null;
                // Slots are tried from 1 to 5, and the first non-null slot whose Code matches
                // wins. A hit returns at once and leaves all five slots as they were. So a block
                // that keeps hitting in slot 5 is still dropped by the very next miss.
                if (RecentBlock1 != null && RecentBlock1.Code == Code)
                {
                    ObjectToGive = RecentBlock1;
                }
                else if (RecentBlock2 != null && RecentBlock2.Code == Code)
                {
                    ObjectToGive = RecentBlock2;
                }
                else if (RecentBlock3 != null && RecentBlock3.Code == Code)
                {
                    ObjectToGive = RecentBlock3;
                }
                else if (RecentBlock4 != null && RecentBlock4.Code == Code)
                {
                    ObjectToGive = RecentBlock4;
                }
                else if (RecentBlock5 != null && RecentBlock5.Code == Code)
                {
                    ObjectToGive = RecentBlock5;
                }
                else // si no es un bloque reciente, hay que buscarlo en la lista
                {
                    // The scan runs only when no slot matched, and it walks the whole list in
                    // order. Its cost grows with the number of definitions, which repeated
                    // requests for the same few codes avoid by hitting a slot.
                    foreach (CGameBlock CurrentBlock in GameBlocksList)
                    {
                        if (CurrentBlock.Code == Code)
                        {
                            ObjectToGive = CurrentBlock; // si lo encuentra no es necesario seguir buscando, s sale del bucle
                            // The scan stops at the first entry with the requested code, so a
                            // duplicate code placed later in the list is never returned.
                            break;
                        }
                    }
                    // Sea o no del tipo indicado, se añade a los bloques más recientes
                    RecentBlock5 = RecentBlock4;
                    // The shift runs after every scan, whether or not it found anything. Worked
                    // trace from empty slots: asking for Ice puts Ice in slot 1. Asking for Lava
                    // moves Ice to slot 2 and puts Lava in slot 1. Asking for Ice again hits slot
                    // 2 and moves nothing. Four further misses push Ice past slot 5.
                    RecentBlock4 = RecentBlock3;
                    RecentBlock3 = RecentBlock2;
                    RecentBlock2 = RecentBlock1;
                    // For a code with no entry this stores null in slot 1. The null checks above
                    // skip null slots, so the same unknown code scans the full list again on every
                    // call. Each of those scans still shifts the slots and discards the oldest
                    // real entry.
                    RecentBlock1 = ObjectToGive;
                }
                // The result is the cached definition, the scanned definition, or null. A code
                // with no definition gives null rather than an exception.
                return ObjectToGive;
            }
        }

        /// <summary>
        /// Same scheme as GetGameBlockByCode, but for sprites. None, or a code with no entry
        /// in GameSpritesList, gives null.
        /// </summary>
        public static CGameSprite GetGameSpriteByCode(ESpriteCode Code) // Devuelve el objeto sprite correspondiente a un código dado
        {
            // None is screened out before the slots are read, so it never takes a slot and never
            // triggers a scan.
            if (Code == ESpriteCode.None)
            {
                return null;
            }
            else
            { // comprueba primero si se trata de un de los sprites recientemente utilizados ( más rapido)
                // This is null until a slot or the scan matches. On a miss, this null is returned
                // and also cached in slot 1.
                CGameSprite ObjectToGive = null;
                // Checks run from slot 1 to slot 5, and the first non-null match is returned
                // without reordering, exactly as in the block lookup.
                if (RecentSprite1 != null && RecentSprite1.Code == Code)
                {
                    ObjectToGive = RecentSprite1;
                }
                else if (RecentSprite2 != null && RecentSprite2.Code == Code)
                {
                    ObjectToGive = RecentSprite2;
                }
                else if (RecentSprite3 != null && RecentSprite3.Code == Code)
                {
                    ObjectToGive = RecentSprite3;
                }
                else if (RecentSprite4 != null && RecentSprite4.Code == Code)
                {
                    ObjectToGive = RecentSprite4;
                }
                else if (RecentSprite5 != null && RecentSprite5.Code == Code)
                {
                    ObjectToGive = RecentSprite5;
                }
                else // si no es un Sprite reciente, hay que buscarlo en la lista
                {
                    // The scan walks GameSpritesList in list order, and the break below stops it
                    // at the first entry whose Code equals the request.
                    foreach (CGameSprite CurrentSprite in GameSpritesList)
                    {
                        if (CurrentSprite.Code == Code)
                        {
                            ObjectToGive = CurrentSprite; // si lo encuentra no es necesario seguir buscando, s sale del bucle
                            break;
                        }
                    }
                    // Sea o no del tipo indicado, se añade a los Sprites más recientes
                    RecentSprite5 = RecentSprite4;
                    // After every scan, found or not, each slot moves down one place and the
                    // former slot 5 is dropped.
                    RecentSprite4 = RecentSprite3;
                    RecentSprite3 = RecentSprite2;
                    RecentSprite2 = RecentSprite1;
                    // Slot 1 takes the scan result, including null. Example: a CannonBall lookup
                    // that misses every slot but is found in the list puts CannonBall in slot 1,
                    // so the next CannonBall lookup hits slot 1 without scanning.
                    RecentSprite1 = ObjectToGive;
                }
                // The result is null for None and for any code with no entry in GameSpritesList.
                return ObjectToGive;
            }
        }              

        /// <summary>
        /// Constructs the block definitions first, then the sprite definitions. The result of every
        /// constructor call is thrown away, so these lines take effect only through what the
        /// constructors themselves do. This method never touches GameBlocksList or GameSpritesList
        /// directly. The order of the calls is the order in which the definitions are created.
        /// </summary>
        public static void DefineElements()
        {
            // Definición de bloques.
            new CGameBlock(EBlockCode.Block, "*Block", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.BlockModified1, "*BlockMod1", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.BlockModified2, "*BlockMod2", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.BlockModified3, "*BlockMod3", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.BlockModified4, "*BlockMod4", ESolid.Yes, false, false, false, 1); // Normal block
            // BlockQuad, and the BrickBig group further down, pass the same settings as the plain
            // blocks, so only the code and the image name set them apart.
            new CGameBlock(EBlockCode.BlockQuad, "*BlockQuad", ESolid.Yes, false, false, false, 1); // Normal quad

            // Block2 to Block5 and their Quad versions pass image names without the leading
            // asterisk that the entries above use. The string is passed exactly as written.
            new CGameBlock(EBlockCode.Block2, "Block2", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.Block3, "Block3", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.Block4, "Block4", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.Block5, "Block5", ESolid.Yes, false, false, false, 1); // Normal block

            new CGameBlock(EBlockCode.Block2Quad, "Block2Quad", ESolid.Yes, false, false, false, 1); // Normal quad
            new CGameBlock(EBlockCode.Block3Quad, "Block3Quad", ESolid.Yes, false, false, false, 1); // Normal quad
            new CGameBlock(EBlockCode.Block4Quad, "Block4Quad", ESolid.Yes, false, false, false, 1); // Normal quad
            new CGameBlock(EBlockCode.Block5Quad, "Block5Quad", ESolid.Yes, false, false, false, 1); // Normal quad

            // BrickBigLeft, BrickBigRight and BrickBigColumn are defined and can be looked up, but
            // OrganizeElementsForLevelEditor leaves them out of every editor category. BrickBig
            // itself is kept.
            new CGameBlock(EBlockCode.BrickBig, "*BrickBig", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.BrickBigLeft, "*BrickBigLeft", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.BrickBigRight, "*BrickBigRight", ESolid.Yes, false, false, false, 1); // Normal block
            new CGameBlock(EBlockCode.BrickBigColumn, "*BrickBigColumn", ESolid.Yes, false, false, false, 1); // Normal quad

            // Bloques de colores irregulares
            new CGameBlock(EBlockCode.BlockPiece01, "*BlockPiece1", ESolid.Yes, false, false, false, 1);
            // BlockPiece01 to BlockPiece14 differ only in code and image name. Their image strings
            // drop the leading zero of the code, so BlockPiece05 uses "*BlockPiece5".
            new CGameBlock(EBlockCode.BlockPiece02, "*BlockPiece2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece03, "*BlockPiece3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece04, "*BlockPiece4", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece05, "*BlockPiece5", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece06, "*BlockPiece6", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece07, "*BlockPiece7", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece08, "*BlockPiece8", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece09, "*BlockPiece9", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece10, "*BlockPiece10", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece11, "*BlockPiece11", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece12, "*BlockPiece12", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece13, "*BlockPiece13", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockPiece14, "*BlockPiece14", ESolid.Yes, false, false, false, 1);

            // Small blocks
            new CGameBlock(EBlockCode.BlockSmallHorizontal, "*BlockSmallHorizontal", ESolid.Yes, false, false, false, 1);
            // The small horizontal entries form two sets of five: plain, Left, Right, LeftCombi
            // and RightCombi, then the same five with a 2 suffix. The vertical group below mirrors
            // this with Top and Bottom. Every small block is solid with identical settings.
            new CGameBlock(EBlockCode.BlockSmallHorizontalLeft, "*BlockSmallHorizontalLeft", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontalRight, "*BlockSmallHorizontalRight", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontalLeftCombi, "*BlockSmallHorizontalLeftCombi", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontalRightCombi, "*BlockSmallHorizontalRightCombi", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontal2, "*BlockSmallHorizontal2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontalLeft2, "*BlockSmallHorizontalLeft2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontalRight2, "*BlockSmallHorizontalRight2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontalLeftCombi2, "*BlockSmallHorizontalLeftCombi2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallHorizontalRightCombi2, "*BlockSmallHorizontalRightCombi2", ESolid.Yes, false, false, false, 1);

            new CGameBlock(EBlockCode.BlockSmallVertical, "*BlockSmallVertical", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalTop, "*BlockSmallVerticalTop", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalBottom, "*BlockSmallVerticalBottom", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalTopCombi, "*BlockSmallVerticalTopCombi", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalBottomCombi, "*BlockSmallVerticalBottomCombi", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVertical2, "*BlockSmallVertical2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalTop2, "*BlockSmallVerticalTop2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalBottom2, "*BlockSmallVerticalBottom2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalTopCombi2, "*BlockSmallVerticalTopCombi2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalBottomCombi2, "*BlockSmallVerticalBottomCombi2", ESolid.Yes, false, false, false, 1);

            new CGameBlock(EBlockCode.BlockSmallHorizontalDouble, "*BlockSmallHorizontalDouble", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BlockSmallVerticalDouble, "*BlockSmallVerticalDouble", ESolid.Yes, false, false, false, 1);

            // Slopes;
            new CGameBlock(EBlockCode.SlopeLeft1, "*SlopeLeft1", ESolid.SlopeLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft11, "*SlopeLeft11", ESolid.SlopeLeft1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft2, "*SlopeLeft2", ESolid.SlopeLeft1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft3, "*SlopeLeft3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft4, "*SlopeLeft4", ESolid.SlopeLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft5, "*SlopeLeft5", ESolid.SlopeLeft1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft6, "*SlopeLeft6", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft7, "*SlopeLeft7", ESolid.SlopeLeft1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft8, "*SlopeLeft8", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft9, "*SlopeLeft9", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft10, "*SlopeLeft10", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeLeft12, "*SlopeLeft12", ESolid.Yes, false, false, false, 1);

            // The right slopes are written in descending order and mirror the left ones: each
            // SlopeRightN takes the right-hand form of SlopeLeftN's solidity. So SlopeRight1 gets
            // SlopeRight2, SlopeRight2 and SlopeRight11 get SlopeRight1, and 3, 6, 8, 9 and 10 are
            // Yes. There is no SlopeRight12 to pair with SlopeLeft12.
            new CGameBlock(EBlockCode.SlopeRight10, "*SlopeRight10", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight9, "*SlopeRight9", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight8, "*SlopeRight8", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight7, "*SlopeRight7", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight6, "*SlopeRight6", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight5, "*SlopeRight5", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight4, "*SlopeRight4", ESolid.SlopeRight2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight3, "*SlopeRight3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight2, "*SlopeRight2", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight11, "*SlopeRight11", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeRight1, "*SlopeRight1", ESolid.SlopeRight2, false, false, false, 1);

            // Unlike several plain slopes above, the quad slopes take the ESolid value whose
            // number matches their own name.
            new CGameBlock(EBlockCode.BlockQuadSlopeLeft2, "*BlockQuadSlopeLeft2", ESolid.SlopeLeft2, false, false, false, 1); // Normal Slope2
            new CGameBlock(EBlockCode.BlockQuadSlopeLeft1, "*BlockQuadSlopeLeft1", ESolid.SlopeLeft1, false, false, false, 1); // Normal Slope1

            new CGameBlock(EBlockCode.BlockQuadSlopeRight1, "*BlockQuadSlopeRight1", ESolid.SlopeRight1, false, false, false, 1); // Normal Slope1
            new CGameBlock(EBlockCode.BlockQuadSlopeRight2, "*BlockQuadSlopeRight2", ESolid.SlopeRight2, false, false, false, 1); // Normal Slope2

            // The Top slopes use the SlopeTop solidity values, again matched by number to the code
            // name.
            new CGameBlock(EBlockCode.SlopeTopRight1, "*SlopeTopRight1", ESolid.SlopeTopRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeTopRight2, "*SlopeTopRight2", ESolid.SlopeTopRight2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeTopLeft2, "*SlopeTopLeft2", ESolid.SlopeTopLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeTopLeft1, "*SlopeTopLeft1", ESolid.SlopeTopLeft1, false, false, false, 1);

            // These quad top slopes take the same four SlopeTop values as the plain top slopes
            // just above, so each pair shares solidity and differs only in image.
            new CGameBlock(EBlockCode.BlockQuadSlopeTopRight1, "*BlockQuadSlopeTopRight1", ESolid.SlopeTopRight1, false, false, false, 1); // Normal Slope3
            new CGameBlock(EBlockCode.BlockQuadSlopeTopRight2, "*BlockQuadSlopeTopRight2", ESolid.SlopeTopRight2, false, false, false, 1); // Normal Slope4
            new CGameBlock(EBlockCode.BlockQuadSlopeTopLeft2, "*BlockQuadSlopeTopLeft2", ESolid.SlopeTopLeft2, false, false, false, 1); // Normal Slope3
            new CGameBlock(EBlockCode.BlockQuadSlopeTopLeft1, "*BlockQuadSlopeTopLeft1", ESolid.SlopeTopLeft1, false, false, false, 1); // Normal Slope4

            // The Double slopes come in bottom/top pairs. Each one takes the ESolid value its own
            // name ends with.
            new CGameBlock(EBlockCode.DoubleSlopeLeft2, "*DoubleSlopeLeft2", ESolid.SlopeLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.DoubleSlopeTopLeft2, "*DoubleSlopeTopLeft2", ESolid.SlopeTopLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.DoubleSlopeLeft1, "*DoubleSlopeLeft1", ESolid.SlopeLeft1, false, false, false, 1);
            new CGameBlock(EBlockCode.DoubleSlopeTopLeft1, "*DoubleSlopeTopLeft1", ESolid.SlopeTopLeft1, false, false, false, 1);

            new CGameBlock(EBlockCode.DoubleSlopeRight1, "*DoubleSlopeRight1", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.DoubleSlopeTopRight1, "*DoubleSlopeTopRight1", ESolid.SlopeTopRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.DoubleSlopeRight2, "*DoubleSlopeRight2", ESolid.SlopeRight2, false, false, false, 1);
            new CGameBlock(EBlockCode.DoubleSlopeTopRight2, "*DoubleSlopeTopRight2", ESolid.SlopeTopRight2, false, false, false, 1);            

            // Beams
            new CGameBlock(EBlockCode.BeamHorizontalYellow, "BeamHorizontalYellow", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BeamVerticalYellow, "BeamVerticalYellow", ESolid.Yes, false, false, false, 1);

            new CGameBlock(EBlockCode.BeamSlopeLeftYellow2, "BeamSlopeLeft2", ESolid.SlopeLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.BeamSlopeLeftYellow1, "BeamSlopeLeft1", ESolid.SlopeLeft1, false, false, false, 1);

            new CGameBlock(EBlockCode.BeamSlopeRightYellow1, "BeamSlopeRight1", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.BeamSlopeRightYellow2, "BeamSlopeRight2", ESolid.SlopeRight2, false, false, false, 1);

            new CGameBlock(EBlockCode.BeamSlopeTopRightYellow1, "BeamSlopeTopRight1", ESolid.SlopeTopRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.BeamSlopeTopRightYellow2, "BeamSlopeTopRight2", ESolid.SlopeTopRight2, false, false, false, 1);
            new CGameBlock(EBlockCode.BeamSlopeTopLeftYellow2, "BeamSlopeTopLeft2", ESolid.SlopeTopLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.BeamSlopeTopLeftYellow1, "BeamSlopeTopLeft1", ESolid.SlopeTopLeft1, false, false, false, 1);            

            //  Decoración      
            new CGameBlock(EBlockCode.BlackOpaque, "Black", ESolid.Yes, false, false, false, 1);
            // BlackOpaque and BlackTransparent share the "Black" image. They differ in solidity
            // (Yes against No) and in the number argument (1 against 2).
            new CGameBlock(EBlockCode.BlackTransparent, "Black", ESolid.No, false, false, false, 2);
            // The two shadow entries reuse the column images under shadow codes. They are
            // non-solid and pass the number 2, like the transparent black.
            new CGameBlock(EBlockCode.BlackShadowLeft, "*ColumnLeft", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.BlackShadowRight, "*ColumnRight", ESolid.No, false, false, false, 2);
            // Chain2 passes 1, while the lamp pole and the three fences pass 2. Every entry in
            // this decoration group is non-solid.
            new CGameBlock(EBlockCode.Chain2, "Chain2", ESolid.No, false, false, false, 1);
            new CGameBlock(EBlockCode.FluorescentLampPole, "FluorescentLampPole", ESolid.No, false, false, false, 2);
            // The fence codes map to numbered images: Fence uses "Fence1", FenceLeft uses "Fence2"
            // and FenceRight uses "Fence3".
            new CGameBlock(EBlockCode.Fence, "Fence1", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.FenceLeft, "Fence2", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.FenceRight, "Fence3", ESolid.No, false, false, false, 2);                                  

            // Doors
            new CGameBlock(EBlockCode.Door, "Door", ESolid.No, false, false, true, 1);
            // The doors come in pairs, and all of them are non-solid. Only the first of each pair
            // passes true as the third boolean. The 2 variants pass false, and so does
            // DoorSaveIcon further down.
            new CGameBlock(EBlockCode.Door2, "Door2", ESolid.No, false, false, false, 1);

            new CGameBlock(EBlockCode.DoorClosed, "*DoorClosed", ESolid.No, false, false, true, 1); // Radioactive stripes door
            new CGameBlock(EBlockCode.DoorClosed2, "*DoorClosed2", ESolid.No, false, false, false, 1); // Radioactive stripes door

            new CGameBlock(EBlockCode.DoorRed, "DoorRed", ESolid.No, false, false, true, 1);
            new CGameBlock(EBlockCode.DoorRed2, "DoorRed2", ESolid.No, false, false, false, 1);

            new CGameBlock(EBlockCode.DoorGreen, "DoorGreen", ESolid.No, false, false, true, 1);
            new CGameBlock(EBlockCode.DoorGreen2, "DoorGreen2", ESolid.No, false, false, false, 1);

            new CGameBlock(EBlockCode.DoorYellow, "DoorYellow", ESolid.No, false, false, true, 1);
            new CGameBlock(EBlockCode.DoorYellow2, "DoorYellow2", ESolid.No, false, false, false, 1);

            new CGameBlock(EBlockCode.DoorSaveIcon, "Save", ESolid.No, false, false, false, 1);

            // Special blocks
            new CGameBlock(EBlockCode.Brick, "*Brick", ESolid.Yes, true, false, false, 1);
            // OnlyTop solidity appears here, on the two OnlyTop ladders and on
            // MobilePlatformPathOnlyTop. That last entry also passes true as the second boolean,
            // the flag it shares with every mobile platform path block below.
            new CGameBlock(EBlockCode.BlockOnlyTop, "*OnlyTop", ESolid.OnlyTop, false, false, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPathOnlyTop, "*MobilePlatformPathOnlyTop", ESolid.OnlyTop, false, true, false, 1);

            // Ladders pass the ladder depth, the same for every ladder variant. The OnlyTop
            // versions differ only in solidity.
            new CGameBlock(EBlockCode.LadderLeft, "*LadderLeft", ESolid.No, false, false, false, 1, Constants.DEPTHLADDERS);
            new CGameBlock(EBlockCode.LadderRight, "*LadderRight", ESolid.No, false, false, false, 1, Constants.DEPTHLADDERS);
            new CGameBlock(EBlockCode.LadderLeftOnlyTop, "*LadderLeftOnlyTop", ESolid.OnlyTop, false, false, false, 1, Constants.DEPTHLADDERS);
            new CGameBlock(EBlockCode.LadderRightOnlyTop, "*LadderRightOnlyTop", ESolid.OnlyTop, false, false, false, 1, Constants.DEPTHLADDERS);

            // Ice has ordinary solid settings, so only its code and image set it apart from a
            // plain block.
            new CGameBlock(EBlockCode.Ice, "BlockIce", ESolid.Yes, false, false, false, 1);
            // FallingBlockFloor and FallingBlockCeiling share both image and settings. They are
            // told apart only by code.
            new CGameBlock(EBlockCode.FallingBlockFloor, "*BlockDark", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.FallingBlockCeiling, "*BlockDark", ESolid.Yes, false, false, false, 1);
            // Both spike blocks are solid with ordinary settings. Nothing in these lines tells
            // them apart beyond code and image.
            new CGameBlock(EBlockCode.SpikesBottom, "SpikesBottom", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.SpikesTop, "SpikesTop", ESolid.Yes, false, false, false, 1);
            // Saw and CircularSpikesBall share the "BlockMetal" image and all settings. Their code is
            // the only difference.
            new CGameBlock(EBlockCode.Saw, "BlockMetal", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.CircularSpikesBall, "BlockMetal", ESolid.Yes, false, false, false, 1);
            // Liquids use layer 0 with the water and lava depth, unlike the solid blocks around them.
            new CGameBlock(EBlockCode.Water, "Water", ESolid.No, false, false, false, 0, Constants.DEPTHWATERANDLAVA);
            new CGameBlock(EBlockCode.WaterAnimation, "WaterAnimation", ESolid.No, false, false, false, 0, Constants.DEPTHWATERANDLAVA);
            new CGameBlock(EBlockCode.Lava, "Lava", ESolid.No, false, false, false, 0, Constants.DEPTHWATERANDLAVA);
            new CGameBlock(EBlockCode.LavaAnimation, "LavaAnimation", ESolid.No, false, false, false, 0, Constants.DEPTHWATERANDLAVA);

            // The BeltR and BeltL sets reuse the same three images with identical settings, so
            // only the code tells them apart. Anything that depends on which set a belt belongs to
            // has to read the code.
            new CGameBlock(EBlockCode.BeltRLeft, "BeltLeft", ESolid.Yes, false, false, false, 1); 
            new CGameBlock(EBlockCode.BeltRCenter, "BeltCenter", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BeltRRight, "BeltRight", ESolid.Yes, false, false, false, 1);

            new CGameBlock(EBlockCode.BeltLLeft, "BeltLeft", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BeltLCenter, "BeltCenter", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.BeltLRight, "BeltRight", ESolid.Yes, false, false, false, 1);

            // The QuestionBlockAnimation sprite further down reuses this block's "QuestionBlock"
            // image name.
            new CGameBlock(EBlockCode.QuestionBlock, "QuestionBlock", ESolid.Yes, false, false, false, 1);            

            // There is one lever block per colour. The matching LeverRed, LeverGreen and
            // LeverYellow sprites are defined with the other stage sprites.
            new CGameBlock(EBlockCode.LeverBlockRed, "LeverBlockRed", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LeverBlockGreen, "LeverBlockGreen", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LeverBlockYellow, "LeverBlockYellow", ESolid.Yes, false, false, false, 1);
            
            // Bloque invisible para colisionar sprites, es que atraviese por encima del avatar
            new CGameBlock(EBlockCode.SpriteCollision, "SpriteCollisionBlock", ESolid.Yes, false, false, false, 3);

            // Laser blocks
            new CGameBlock(EBlockCode.LaserHorizontalLeftRed, "LaserBlockHorizontal1", ESolid.Yes, false, false, false, 1);
            // The red laser blocks use image names with no colour word, and the green ones add
            // "Green". Codes and images pair as written; for example, LaserHorizontalLeftRed uses
            // "LaserBlockHorizontal1".
            new CGameBlock(EBlockCode.LaserHorizontalRightRed, "LaserBlockHorizontal2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserVerticalTopRed, "LaserBlockVertical1", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserVerticalBottomRed, "LaserBlockVertical2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserHorizontalLeftGreen, "LaserBlockHorizontalGreen1", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserHorizontalRightGreen, "LaserBlockHorizontalGreen2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserVerticalTopGreen, "LaserBlockVerticalGreen1", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserVerticalBottomGreen, "LaserBlockVerticalGreen2", ESolid.Yes, false, false, false, 1);

            // The numbered 3 to 5 variants and the unnumbered LaserBlock entries have the same
            // solid settings as the coloured lasers above.
            new CGameBlock(EBlockCode.LaserBlockHorizontalRed3, "LaserBlockHorizontal3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontalRed4, "LaserBlockHorizontal4", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontalRed5, "LaserBlockHorizontal5", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalRed3, "LaserBlockVertical3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalRed4, "LaserBlockVertical4", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalRed5, "LaserBlockVertical5", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontalGreen3, "LaserBlockHorizontalGreen3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontalGreen4, "LaserBlockHorizontalGreen4", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontalGreen5, "LaserBlockHorizontalGreen5", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalGreen3, "LaserBlockVerticalGreen3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalGreen4, "LaserBlockVerticalGreen4", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalGreen5, "LaserBlockVerticalGreen5", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontal, "LaserBlockHorizontal", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVertical, "LaserBlockVertical", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontalLeft, "LaserBlockHorizontalLeft", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockHorizontalRight, "LaserBlockHorizontalRight", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalTop, "LaserBlockVerticalTop", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.LaserBlockVerticalBottom, "LaserBlockVerticalBottom", ESolid.Yes, false, false, false, 1);

            // Mobile platform path
            new CGameBlock(EBlockCode.MobilePlatformPathStub, "MobilePlatformPathStub", ESolid.No, false, true, false, 1);

            // All path blocks are non-solid and pass true as the second boolean. The stub and
            // Path1 to Path15 differ only in code and image.
            new CGameBlock(EBlockCode.MobilePlatformPath1, "MobilePlatformPath1", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath2, "MobilePlatformPath2", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath3, "MobilePlatformPath3", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath4, "MobilePlatformPath4", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath5, "MobilePlatformPath5", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath6, "MobilePlatformPath6", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath7, "MobilePlatformPath7", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath8, "MobilePlatformPath8", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath9, "MobilePlatformPath9", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath10, "MobilePlatformPath10", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath11, "MobilePlatformPath11", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath12, "MobilePlatformPath12", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath13, "MobilePlatformPath13", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath14, "MobilePlatformPath14", ESolid.No, false, true, false, 1);
            new CGameBlock(EBlockCode.MobilePlatformPath15, "MobilePlatformPath15", ESolid.No, false, true, false, 1);

            // Nature - grass
            new CGameBlock(EBlockCode.Grass1, "Grass1", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            // Grass is non-solid and passes the number 0 with DEPTHGRASS. Of each grass pair, only
            // the first variant reaches the editor. Grass2, Grass2Right, Grass2Left and the four
            // A2/B2 slope grasses are skipped by OrganizeElementsForLevelEditor.
            new CGameBlock(EBlockCode.Grass2, "Grass2", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.Grass1Right, "Grass1Right", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.Grass2Right, "Grass2Right", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.Grass1Left, "Grass1Left", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.Grass2Left, "Grass2Left", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);

            new CGameBlock(EBlockCode.SlopeGrassLeftA1, "SlopeGrassLeftA1", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.SlopeGrassLeftA2, "SlopeGrassLeftA2", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);

            new CGameBlock(EBlockCode.SlopeGrassLeftB1, "SlopeGrassLeftB1", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.SlopeGrassLeftB2, "SlopeGrassLeftB2", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);

            new CGameBlock(EBlockCode.SlopeGrassRightA1, "SlopeGrassRightB1", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.SlopeGrassRightA2, "SlopeGrassRightB2", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);

            new CGameBlock(EBlockCode.SlopeGrassRightB1, "SlopeGrassRightA1", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);
            new CGameBlock(EBlockCode.SlopeGrassRightB2, "SlopeGrassRightA2", ESolid.No, false, false, false, 0, Constants.DEPTHGRASS);

            // Nature - stones
            new CGameBlock(EBlockCode.Stones, "Stones", ESolid.Yes, false, false, false, 1);

            // Stones follow the same layout as the plain blocks. There is one solid block, then
            // eight slopes whose ESolid matches their names, then non-solid backgrounds with the
            // number 2.
            new CGameBlock(EBlockCode.SlopeStonesLeft2, "SlopeStonesLeft2", ESolid.SlopeLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesLeft1, "SlopeStonesLeft1", ESolid.SlopeLeft1, false, false, false, 1);

            new CGameBlock(EBlockCode.SlopeStonesRight1, "SlopeStonesRight1", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesRight2, "SlopeStonesRight2", ESolid.SlopeRight2, false, false, false, 1);

            new CGameBlock(EBlockCode.SlopeStonesTopRight1, "SlopeStonesTopRight1", ESolid.SlopeTopRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesTopRight2, "SlopeStonesTopRight2", ESolid.SlopeTopRight2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesTopLeft2, "SlopeStonesTopLeft2", ESolid.SlopeTopLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesTopLeft1, "SlopeStonesTopLeft1", ESolid.SlopeTopLeft1, false, false, false, 1);

            new CGameBlock(EBlockCode.StonesBackground1, "StonesBackground", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesBackground2, "StonesBackground2", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesBackground3, "StonesBackground3", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesBackground5, "StonesBackground5", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesBackground4, "StonesBackground4", ESolid.No, false, false, false, 2);

            new CGameBlock(EBlockCode.StonesBackgroundWithBlocks2, "StonesBackgroundWithBlocks2", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesBackgroundWithBlocks3, "StonesBackgroundWithBlocks3", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesBackgroundWithBlocks5, "StonesBackgroundWithBlocks5", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesBackgroundWithBlocks4, "StonesBackgroundWithBlocks4", ESolid.No, false, false, false, 2);

            // Nature - stones dark
            new CGameBlock(EBlockCode.StonesGrey, "StonesGrey", ESolid.Yes, false, false, false, 1);

            // The grey stones repeat the stones set entry for entry with a Grey prefix and
            // identical settings, including the 5-before-4 order of the backgrounds.
            new CGameBlock(EBlockCode.SlopeStonesGreyLeft2, "SlopeStonesGreyLeft2", ESolid.SlopeLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesGreyLeft1, "SlopeStonesGreyLeft1", ESolid.SlopeLeft1, false, false, false, 1);

            new CGameBlock(EBlockCode.SlopeStonesGreyRight1, "SlopeStonesGreyRight1", ESolid.SlopeRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesGreyRight2, "SlopeStonesGreyRight2", ESolid.SlopeRight2, false, false, false, 1);

            new CGameBlock(EBlockCode.SlopeStonesGreyTopRight1, "SlopeStonesGreyTopRight1", ESolid.SlopeTopRight1, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesGreyTopRight2, "SlopeStonesGreyTopRight2", ESolid.SlopeTopRight2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesGreyTopLeft2, "SlopeStonesGreyTopLeft2", ESolid.SlopeTopLeft2, false, false, false, 1);
            new CGameBlock(EBlockCode.SlopeStonesGreyTopLeft1, "SlopeStonesGreyTopLeft1", ESolid.SlopeTopLeft1, false, false, false, 1);

            new CGameBlock(EBlockCode.StonesGreyBackground, "StonesGreyBackground", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesGreyBackground2, "StonesGreyBackground2", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesGreyBackground3, "StonesGreyBackground3", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesGreyBackground5, "StonesGreyBackground5", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesGreyBackground4, "StonesGreyBackground4", ESolid.No, false, false, false, 2);

            new CGameBlock(EBlockCode.StonesGreyBackgroundWithBlocks2, "StonesGreyBackgroundWithBlocks2", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesGreyBackgroundWithBlocks3, "StonesGreyBackgroundWithBlocks3", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesGreyBackgroundWithBlocks5, "StonesGreyBackgroundWithBlocks5", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.StonesGreyBackgroundWithBlocks4, "StonesGreyBackgroundWithBlocks4", ESolid.No, false, false, false, 2);

            // Meccano
            new CGameBlock(EBlockCode.MeccanoFrontScrewExt, "MeccanoScrew", ESolid.No, false, false, false, 0, Constants.DEPTHMECCANODECORATIONC);

            // Meccano front - 13
            new CGameBlock(EBlockCode.MeccanoFront5, "Meccano5", ESolid.Yes, false, false, false, 1);
            // There are thirteen solid front pieces, written 5 and 6 first, then 1 to 4, then 7 to
            // 13. Each code uses the image with its own number.
            new CGameBlock(EBlockCode.MeccanoFront6, "Meccano6", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront1, "Meccano1", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront2, "Meccano2", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront3, "Meccano3", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront4, "Meccano4", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront7, "Meccano7", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront8, "Meccano8", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront9, "Meccano9", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront10, "Meccano10", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront11, "Meccano11", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront12, "Meccano12", ESolid.Yes, false, false, false, 1);
            new CGameBlock(EBlockCode.MeccanoFront13, "Meccano13", ESolid.Yes, false, false, false, 1);

            // Meccano front - 13 back
            new CGameBlock(EBlockCode.MeccanoBack5, "MeccanoBack5", ESolid.No, false, false, false, 2);
            // The back set follows the front set's order and numbering, but its pieces are
            // non-solid and pass the number 2.
            new CGameBlock(EBlockCode.MeccanoBack6, "MeccanoBack6", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack1, "MeccanoBack1", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack2, "MeccanoBack2", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack3, "MeccanoBack3", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack4, "MeccanoBack4", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack7, "MeccanoBack7", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack8, "MeccanoBack8", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack9, "MeccanoBack9", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack10, "MeccanoBack10", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack11, "MeccanoBack11", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack12, "MeccanoBack12", ESolid.No, false, false, false, 2);
            new CGameBlock(EBlockCode.MeccanoBack13, "MeccanoBack13", ESolid.No, false, false, false, 2);

            // Bridges
            new CGameBlock(EBlockCode.BridgeRails2x2Rails, "BridgeHandrail", ESolid.No, false, false, false, 0, Constants.DEPTHBRIDGEBLOCKS);
            // The handrail entry is non-solid with number 0 and the beam entry is solid with
            // number 1; both pass DEPTHBRIDGEBLOCKS. The bridge slopes below pass no depth, like
            // the other slopes.
            new CGameBlock(EBlockCode.BridgeRails2x2Blocks, "BridgeBeam", ESolid.Yes, false, false, false, 1, Constants.DEPTHBRIDGEBLOCKS);

            new CGameBlock(EBlockCode.BridgeRails2x2SlopeLeft2, "BridgeSlopeLeft2", ESolid.SlopeLeft2, false, false, false, 1); // Normal Slope2
            new CGameBlock(EBlockCode.BridgeRails2x2SlopeLeft1, "BridgeSlopeLeft1", ESolid.SlopeLeft1, false, false, false, 1); // Normal Slope1
            new CGameBlock(EBlockCode.BridgeRails2x2SlopeRight1, "BridgeSlopeRight1", ESolid.SlopeRight1, false, false, false, 1); // Normal Slope1
            new CGameBlock(EBlockCode.BridgeRails2x2SlopeRight2, "BridgeSlopeRight2", ESolid.SlopeRight2, false, false, false, 1); // Normal Slope2

            new CGameBlock(EBlockCode.RainbowBridgeRails, "RainbowBridgeHandrail", ESolid.No, false, false, false, 0, Constants.DEPTHBRIDGEBLOCKS);
            // The rainbow bridge repeats the handrail/block split, using the same depth constant
            // and the same solidity and number on each side.
            new CGameBlock(EBlockCode.RainbowBridgeBlock, "RainbowBridgeBlock", ESolid.Yes, false, false, false, 1, Constants.DEPTHBRIDGEBLOCKS);

            // Sprites     
            // Dangerous items            
            new CGameSprite(ESpriteCode.RobotLaser, "LaserGreen", 36, 5, 2, 2);
            // The sprite definitions start here. Arguments are code, image name and four numbers,
            // and on some entries a boolean and a depth. Six-argument entries like these pass no
            // boolean or depth. RobotLaser and EnemyLaser share all four numbers and differ only
            // in image.
            new CGameSprite(ESpriteCode.EnemyLaser, "LaserRed", 36, 5, 2, 2);
            new CGameSprite(ESpriteCode.CannonBall, "CannonBall", 26, 26, 2, 2);

            // Robot items
            new CGameSprite(ESpriteCode.BrokenBlockPiece, null, 20, 20, 0, 0, false, Constants.DEPTHGAMETOPMOST); // Estable, muy transparente pero no pasa todo el tiempo sino sólo después de romperse un bloque
            // BrokenBlockPiece is the only sprite given a null image name and the only one given
            // DEPTHGAMETOPMOST. It and QuestionBlockAnimation, which passes a literal 0.6f depth,
            // are both skipped by the editor grouping.
            new CGameSprite(ESpriteCode.QuestionBlockAnimation, "QuestionBlock", 40, 40, 0, 0, false, 0.6f); // Estacionario, se considera que está al frente
            // LavaDrop is on the editor exclusion list, so it is defined for play but never
            // offered in the editor.
            new CGameSprite(ESpriteCode.LavaDrop, "LavaDrop", 14, 18, 4, 4);
            // These sprite codes share their names and the "*BlockDark" image with the
            // FallingBlockFloor and FallingBlockCeiling blocks. Because they belong to
            // ESpriteCode, each of those blocks also has a separate sprite definition. Both
            // sprites are excluded from the editor.
            new CGameSprite(ESpriteCode.FallingBlockFloor, "*BlockDark", 36, 36, 2, 2);
            new CGameSprite(ESpriteCode.FallingBlockCeiling, "*BlockDark", 36, 36, 2, 2);

            // Robot bonuses
            new CGameSprite(ESpriteCode.BonusLives, "BonusLives", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.BonusBattery, "BonusBattery", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.BonusChipX10, "BonusChipX10", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.BonusLaser, "BonusLaser", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.BonusLightBulb, "BonusLightBulb", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.BonusInvulnerability, "BonusInvulnerability", 36, 36, 7, 7);

            // Bonuses or requirements
            new CGameSprite(ESpriteCode.BonusChip, "Chip", 36, 36, 2, 2);
            new CGameSprite(ESpriteCode.Chip, "Chip", 22, 22, 9, 9);
            new CGameSprite(ESpriteCode.ChipX10, "ChipX10", 22, 22, 9, 9);            

            // Enemies                        
            new CGameSprite(ESpriteCode.Tank, "Tank", 36, 36, 2, 2);
            // SpikesBall, CircularSpikesBall and RollingSpikesBall all use the "SpikesBall" image
            // with identical numbers. Only CircularSpikesBall is excluded from the editor lists,
            // and it shares its code name with a block defined earlier.
            new CGameSprite(ESpriteCode.SpikesTank, "SpikesTank", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.SpikesBall, "SpikesBall", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.CircularSpikesBall, "SpikesBall", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.RollingSpikesBall, "SpikesBall", 36, 36, 7, 7);
            new CGameSprite(ESpriteCode.ShooterTank, "ShooterTank", 36, 36, 2, 2);
            // Submarine shares its last three numbers (40, 2, 0) with SubmarineLight, which is
            // defined among the lights.
            new CGameSprite(ESpriteCode.Submarine, "Submarine", 76, 40, 2, 0);
            new CGameSprite(ESpriteCode.HelicopterRed, "HelicopterRed", 76, 36, 2, 2);
            new CGameSprite(ESpriteCode.HelicopterYellow, "HelicopterYellow", 76, 36, 2, 2);            

            // Lasers
            new CGameSprite(ESpriteCode.LaserHorizontalRed, "LaserHorizontal", 40, 6, 0, 17);
            // The horizontal and vertical lasers swap their number pairs: 40, 6, 0, 17 against 6,
            // 40, 17, 0. All four laser sprites are excluded from the editor lists.
            new CGameSprite(ESpriteCode.LaserVerticalRed, "LaserVertical", 6, 40, 17, 0);
            new CGameSprite(ESpriteCode.LaserHorizontalGreen, "LaserHorizontalGreen", 40, 6, 0, 17);
            new CGameSprite(ESpriteCode.LaserVerticalGreen, "LaserVerticalGreen", 6, 40, 17, 0);

            // Stage background
            new CGameSprite(ESpriteCode.Trampoline, "Trampoline", 36, 32, 2, 4); // Salto final normal, alineado al suelo
            new CGameSprite(ESpriteCode.InfoMonitor, "InfoMonitor", 60, 90, 0, 0, true, 0.6f); // Cartel de información estático alineado al suelo
                        
            new CGameSprite(ESpriteCode.EndTrampoline, "EndTrampoline", 36, 32, 2, 4); // Trampolin que lleva a la última pantalla, de la fase dónde va el inicio de cada fase, esta no tiene puerta
            new CGameSprite(ESpriteCode.EndMonitor, "EndMonitor", 120, 98, 0, 0, false, 0.6f); // Cartel de del último tramo del juego, equivalente al final de cada fase, no alineado al suelo
            new CGameSprite(ESpriteCode.EndDoor, "EndDoor", 40, 80, 0, 0, true, 0.6f); // Puerta de cada fase e trampolin que lleva a la última pantalla
                        
            // The MobilePlatform image name starts with the asterisk that many block images also
            // use.
            new CGameSprite(ESpriteCode.MobilePlatform, "*MobilePlatform", 120, 40, 0, 0);
            // The Saw sprite shares its code name with the Saw block above but uses its own "Saw"
            // image. It is excluded from the editor lists.
            new CGameSprite(ESpriteCode.Saw, "Saw", 16, 16, 7, 7);
            new CGameSprite(ESpriteCode.Cannon, "Cannon", 120, 80, 5, 2);
            // The three lever sprites share all four numbers and differ only in code and image.
            // LeverLight, defined with the lights, is excluded from the editor.
            new CGameSprite(ESpriteCode.LeverRed, "LeverRed", 40, 80, 40, 40);
            new CGameSprite(ESpriteCode.LeverGreen, "LeverGreen", 40, 80, 40, 40);
            new CGameSprite(ESpriteCode.LeverYellow, "LeverYellow", 40, 80, 40, 40);

            // Cards
            new CGameSprite(ESpriteCode.CardRed, "CardRed", 16, 26, 12, 7);
            // The three cards share all four numbers and differ only in code and image.
            new CGameSprite(ESpriteCode.CardGreen, "CardGreen", 16, 26, 12, 7);
            new CGameSprite(ESpriteCode.CardYellow, "CardYellow", 16, 26, 12, 7);

            // Decorated cool objects
            new CGameSprite(ESpriteCode.SafetyCone, "SafetyCone", 40, 60, 0, 0, true, 0.6f);
            // SafetyCone passes a literal 0.6f and WarningSign a literal 0.75f, not a Constants
            // value.
            new CGameSprite(ESpriteCode.WarningSign, "WarningSign", 80, 200, 0, 0, true, 0.75f); // Cartel de peligro estático

            // Illumination sprites
            new CGameSprite(ESpriteCode.Light1, "Light1", 360, 415, 0, 0, true, Constants.DEPTHLIGTHS); // Luz cálida, en badckground, sin sombra
            // Every sprite in this lights group uses DEPTHLIGTHS, and every one is on the editor
            // exclusion list, so none of them reaches an editor category.
            new CGameSprite(ESpriteCode.Light1B, "Light1B", 280, 345, 0, 0, true, Constants.DEPTHLIGTHS); // Luz cálida mid, en badckground, sin sombra
            new CGameSprite(ESpriteCode.Light2, "Light2", 600, 600, 0, 0, true, Constants.DEPTHLIGTHS); // Luz fría, en badckground, sin sombra
            new CGameSprite(ESpriteCode.LightWeak, "LightWeak", 600, 600, 0, 0, true, Constants.DEPTHLIGTHS); // Luz blanca solemne, en background, sin sombra

            new CGameSprite(ESpriteCode.BalancedLampLightRight, "BalancedLampLightRight", 480, 480, 0, 0, true, Constants.DEPTHLIGTHS);
            new CGameSprite(ESpriteCode.BalancedLampLightLeft, "BalancedLampLightLeft", 480, 480, 0, 0, true, Constants.DEPTHLIGTHS);

            new CGameSprite(ESpriteCode.FluorescentLampLight, "FluorescentLampLight", 756, 600, 0, 0, true, Constants.DEPTHLIGTHS); // Luz fluorescente
            new CGameSprite(ESpriteCode.SpotlightLight, "SpotlightLight", 280, 840, 0, 0, true, Constants.DEPTHLIGTHS);
            new CGameSprite(ESpriteCode.LeverLight, "LeverLight", 280, 280, 0, 0, true, Constants.DEPTHLIGTHS);
            new CGameSprite(ESpriteCode.SubmarineLight, "SubmarineLight", 156, 40, 2, 0, true, Constants.DEPTHLIGTHS);

            // Organic column lights
            new CGameSprite(ESpriteCode.StreetLight, "StreetLight1", 40, 280, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightLeft, "StreetLightLeft", 80, 160, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightRight, "StreetLightRight", 80, 160, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern1, "StreetLightModern1", 40, 440, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern1B, "StreetLightModern1B", 40, 320, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern1C, "StreetLightModern1C", 40, 440, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern1Left, "StreetLightModern1Left", 160, 440, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern1BLeft, "StreetLightModern1BLeft", 160, 320, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern1Right, "StreetLightModern1Right", 160, 440, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern1BRight, "StreetLightModern1BRight", 160, 320, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.StreetLightModern2, "StreetLightModern2", 280, 440, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.BalancedLampStandRight, "BalancedLampStandRight", 80, 120, 0, 0, true, Constants.DEPTHBALANCEDLAMP);
            new CGameSprite(ESpriteCode.BalancedLampStandLeft, "BalancedLampStandLeft", 80, 120, 0, 0, true, Constants.DEPTHBALANCEDLAMP);
            new CGameSprite(ESpriteCode.BalancedLampRight, "BalancedLampRight", 160, 200, 0, 0, true, Constants.DEPTHBALANCEDLAMP);
            new CGameSprite(ESpriteCode.BalancedLampLeft, "BalancedLampLeft", 160, 200, 0, 0, true, Constants.DEPTHBALANCEDLAMP);
            new CGameSprite(ESpriteCode.FluorescentLamp, "FluorescentLamp", 200, 22, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.SpotlightBottom, "SpotlightBottom", 40, 80, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.SpotlightTop, "SpotlightTop", 40, 80, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.SpotlightLeft, "SpotlightLeft", 80, 40, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            new CGameSprite(ESpriteCode.SpotlightRight, "SpotlightRight", 80, 40, 0, 0, true, Constants.DEPTHSTREETLIGHTS);
            // This depth sits just behind the 0.75 lamps, so those lamps draw in front of it.
            new CGameSprite(ESpriteCode.SpotlightMobilePart, "SpotlightMobilePart", 120, 120, 0, 0, true, Constants.DEPTHSTREETLIGHTS2); // Lo indicamos en 0.76 para que esté enmedio de todos los anteriores, y puedan verse a través del agujero

            // Organic  stage backgrounds
            new CGameSprite(ESpriteCode.PalmTree, "PalmTree", 230, 360, 0, 0, true, Constants.DEPTHPLANTS);
            // The palm tree, cactus and every shrub share DEPTHPLANTS.
            new CGameSprite(ESpriteCode.Cactus, "Cactus", 100, 167, 0, 0, true, Constants.DEPTHPLANTS);

            // Nature decoration
            new CGameSprite(ESpriteCode.ShrubFull, "ShrubFull", 120, 80, 0, 0, true, Constants.DEPTHPLANTS); // Indicamos cuanto más bajo mejor, si está muy cerca de 1.00 se verá tapado por otros sprites de columnas, al menos en el primer nivel, a 0.97 parece ok

            new CGameSprite(ESpriteCode.Shrub1, "Shrub1", 40, 80, 0, 0, true, Constants.DEPTHPLANTS);
            new CGameSprite(ESpriteCode.Shrub2, "Shrub2", 40, 80, 0, 0, true, Constants.DEPTHPLANTS);
            new CGameSprite(ESpriteCode.Shrub3, "Shrub3", 40, 80, 0, 0, true, Constants.DEPTHPLANTS);

            new CGameSprite(ESpriteCode.WindTurbine1, "WindTurbine1", 40, 360, 0, 0, true, Constants.DEPTHWINDTURBINE1ANDFAN1);
            // Each wind turbine shares a depth constant with the fan of the same number.
            // WindTurbine2 and Fan2 are excluded from the editor lists, while WindTurbine1 and
            // Fan1 are not.
            new CGameSprite(ESpriteCode.WindTurbine2, "WindTurbine2", 280, 280, 0, 0, true, Constants.DEPTHWINDTURBINE2ANDFAN2);

            new CGameSprite(ESpriteCode.Fan1, "Fan1", 120, 120, 0, 0, true, Constants.DEPTHWINDTURBINE1ANDFAN1);
            new CGameSprite(ESpriteCode.Fan2, "Fan2", 120, 120, 0, 0, true, Constants.DEPTHWINDTURBINE2ANDFAN2);

            new CGameSprite(ESpriteCode.ClassicColumn6, "ClassicColumn6", 48, 240, 0, 0, true, Constants.DEPTHCOLUMNS);
            // The column sizes scale with the number in the code: the width is eight times that
            // number and the height five times the width. For example, ClassicColumn10 gives 80
            // and 400.
            new CGameSprite(ESpriteCode.ClassicColumn8, "ClassicColumn8", 64, 320, 0, 0, true, Constants.DEPTHCOLUMNS);
            new CGameSprite(ESpriteCode.ClassicColumn10, "ClassicColumn10", 80, 400, 0, 0, true, Constants.DEPTHCOLUMNS);
            new CGameSprite(ESpriteCode.ClassicColumn12, "ClassicColumn12", 96, 480, 0, 0, true, Constants.DEPTHCOLUMNS);

            // Blocks 
            new CGameSprite(ESpriteCode.BlockMedium1, "*BlockMedium1", 40, 40, 0, 0, true, 0.60f);
            // The three medium block sets have sixteen, sixteen and four entries, matching the
            // widths of the BlockMedium, BlockMediumAlt and BlockMediumExtra ranges in
            // OrganizeElementsForLevelEditor. All of them pass true and 0.60f.
            new CGameSprite(ESpriteCode.BlockMedium2, "*BlockMedium2", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium3, "*BlockMedium3", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium4, "*BlockMedium4", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium5, "*BlockMedium5", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium6, "*BlockMedium6", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium7, "*BlockMedium7", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium8, "*BlockMedium8", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium9, "*BlockMedium9", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium10, "*BlockMedium10", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium11, "*BlockMedium11", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium12, "*BlockMedium12", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium13, "*BlockMedium13", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium14, "*BlockMedium14", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium15, "*BlockMedium15", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMedium16, "*BlockMedium16", 40, 40, 0, 0, true, 0.60f);

            new CGameSprite(ESpriteCode.BlockMediumAlt1, "*BlockMediumAlt1", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt2, "*BlockMediumAlt2", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt3, "*BlockMediumAlt3", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt4, "*BlockMediumAlt4", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt5, "*BlockMediumAlt5", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt6, "*BlockMediumAlt6", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt7, "*BlockMediumAlt7", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt8, "*BlockMediumAlt8", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt9, "*BlockMediumAlt9", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt10, "*BlockMediumAlt10", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt11, "*BlockMediumAlt11", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt12, "*BlockMediumAlt12", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt13, "*BlockMediumAlt13", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt14, "*BlockMediumAlt14", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt15, "*BlockMediumAlt15", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumAlt16, "*BlockMediumAlt16", 40, 40, 0, 0, true, 0.60f);

            new CGameSprite(ESpriteCode.BlockMediumExtra1, "*BlockMediumExtra1", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumExtra2, "*BlockMediumExtra2", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumExtra3, "*BlockMediumExtra3", 40, 40, 0, 0, true, 0.60f);
            new CGameSprite(ESpriteCode.BlockMediumExtra4, "*BlockMediumExtra4", 40, 40, 0, 0, true, 0.60f);

            // Front Mechano
            new CGameSprite(ESpriteCode.MeccanoFront1, "MeccanoS1", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONA);
            // Pieces 1 to 4 share DEPTHMECCANODECORATIONA. Pieces 5 and 7 use C and pieces 6 and 8
            // use B, so the depth alternates among the larger pieces.
            new CGameSprite(ESpriteCode.MeccanoFront2, "MeccanoS2", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONA);
            new CGameSprite(ESpriteCode.MeccanoFront3, "MeccanoS3", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONA);
            new CGameSprite(ESpriteCode.MeccanoFront4, "MeccanoS4", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONA);
            new CGameSprite(ESpriteCode.MeccanoFront5, "MeccanoS5", 200, 160, 0, 0, true, Constants.DEPTHMECCANODECORATIONC);
            new CGameSprite(ESpriteCode.MeccanoFront6, "MeccanoS6", 200, 160, 0, 0, true, Constants.DEPTHMECCANODECORATIONB);
            new CGameSprite(ESpriteCode.MeccanoFront7, "MeccanoS7", 160, 200, 0, 0, true, Constants.DEPTHMECCANODECORATIONC);
            new CGameSprite(ESpriteCode.MeccanoFront8, "MeccanoS8", 160, 200, 0, 0, true, Constants.DEPTHMECCANODECORATIONB);
            new CGameSprite(ESpriteCode.MeccanoFrontScrew, "MeccanoScrew", 40, 40, 0, 0, true, Constants.DEPTHMECCANODECORATIONC);

            // Back Mechano
            new CGameSprite(ESpriteCode.MeccanoBack1, "MeccanoBackS1", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKA);
            // The back set repeats the front set's sizes with the BACK depth constants in the same
            // A, C, B pattern.
            new CGameSprite(ESpriteCode.MeccanoBack2, "MeccanoBackS2", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKA);
            new CGameSprite(ESpriteCode.MeccanoBack3, "MeccanoBackS3", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKA);
            new CGameSprite(ESpriteCode.MeccanoBack4, "MeccanoBackS4", 80, 80, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKA);
            new CGameSprite(ESpriteCode.MeccanoBack5, "MeccanoBackS5", 200, 160, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKC);
            new CGameSprite(ESpriteCode.MeccanoBack6, "MeccanoBackS6", 200, 160, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKB);
            new CGameSprite(ESpriteCode.MeccanoBack7, "MeccanoBackS7", 160, 200, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKC);
            new CGameSprite(ESpriteCode.MeccanoBack8, "MeccanoBackS8", 160, 200, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKB);
            new CGameSprite(ESpriteCode.MeccanoBackScrew, "MeccanoBackScrew", 40, 40, 0, 0, true, Constants.DEPTHMECCANODECORATIONBACKC);

            new CGameSprite(ESpriteCode.Gear, "Gear", 120, 120, 0, 0, true, Constants.DEPTHGEARS);
            // Gear and GearInverse share an image and every setting, and so do GearDark and
            // GearDarkInverse. The Inverse codes are excluded from the editor, so only the plain
            // gear of each pair can be picked there.
            new CGameSprite(ESpriteCode.GearInverse, "Gear", 120, 120, 0, 0, true, Constants.DEPTHGEARS);
            new CGameSprite(ESpriteCode.GearDark, "GearDark", 120, 120, 0, 0, true, Constants.DEPTHGEARSDARK);
            new CGameSprite(ESpriteCode.GearDarkInverse, "GearDark", 120, 120, 0, 0, true, Constants.DEPTHGEARSDARK);

            new CGameSprite(ESpriteCode.MeccanoBelt1, "MeccanoBelt1", 200, 200, 0, 0, true, Constants.DEPTHGEARS);
            // The belts use DEPTHGEARS and the dark belts use DEPTHGEARSDARK, the same constants
            // as the plain and dark gears.
            new CGameSprite(ESpriteCode.MeccanoBelt2, "MeccanoBelt2", 120, 120, 0, 0, true, Constants.DEPTHGEARS);
            new CGameSprite(ESpriteCode.MeccanoBelt3, "MeccanoBelt3", 200, 120, 0, 0, true, Constants.DEPTHGEARS);
            new CGameSprite(ESpriteCode.MeccanoBelt4, "MeccanoBelt4", 200, 120, 0, 0, true, Constants.DEPTHGEARS);
            new CGameSprite(ESpriteCode.MeccanoBelt5, "MeccanoBelt5", 120, 200, 0, 0, true, Constants.DEPTHGEARS);
            new CGameSprite(ESpriteCode.MeccanoBelt6, "MeccanoBelt6", 120, 200, 0, 0, true, Constants.DEPTHGEARS);

            new CGameSprite(ESpriteCode.MeccanoBelt1Dark, "MeccanoBelt1Dark", 200, 200, 0, 0, true, Constants.DEPTHGEARSDARK);
            new CGameSprite(ESpriteCode.MeccanoBelt2Dark, "MeccanoBelt2Dark", 120, 120, 0, 0, true, Constants.DEPTHGEARSDARK);
            new CGameSprite(ESpriteCode.MeccanoBelt3Dark, "MeccanoBelt3", 200, 120, 0, 0, true, Constants.DEPTHGEARSDARK);
            new CGameSprite(ESpriteCode.MeccanoBelt4Dark, "MeccanoBelt4", 200, 120, 0, 0, true, Constants.DEPTHGEARSDARK);
            new CGameSprite(ESpriteCode.MeccanoBelt5Dark, "MeccanoBelt5", 120, 200, 0, 0, true, Constants.DEPTHGEARSDARK);
            new CGameSprite(ESpriteCode.MeccanoBelt6Dark, "MeccanoBelt6", 120, 200, 0, 0, true, Constants.DEPTHGEARSDARK);

            // Robotic arm
            new CGameSprite(ESpriteCode.RoboticArmBase, "RoboticArmBase", 160, 80, 0, 0, false, Constants.DEPTHROBOTICARM);
            // RoboticArmBase passes false with DEPTHROBOTICARM. The five arm parts pass true with
            // 0.00f and are all excluded from the editor, so the base is the only robotic arm
            // entry offered there.
            new CGameSprite(ESpriteCode.RoboticArm1, "RoboticArm1", 360, 92, 0, 0, true, 0.00f);
            new CGameSprite(ESpriteCode.RoboticArm2, "RoboticArm2", 360, 83, 0, 0, true, 0.00f);
            new CGameSprite(ESpriteCode.RoboticArm3, "RoboticArm3", 120, 80, 0, 0, true, 0.00f);
            new CGameSprite(ESpriteCode.RoboticArm4, "RoboticArm4", 120, 200, 0, 0, true, 0.00f);
            new CGameSprite(ESpriteCode.RoboticArm5, "RoboticArm5", 120, 200, 0, 0, true, 0.00f);

            // Romantic bridges
            new CGameSprite(ESpriteCode.GoldenGateBridge1, "GoldenGateBridge1", 1120, 480, 0, 0, true, Constants.DEPTHBRIDGESPRITES);
            // The large bridge sprites share DEPTHBRIDGESPRITES with the rainbow bridge sprite and
            // the brick bridges below.
            new CGameSprite(ESpriteCode.GoldenGateBridge2, "GoldenGateBridge2", 1000, 480, 0, 0, true, Constants.DEPTHBRIDGESPRITES);
            new CGameSprite(ESpriteCode.GoldenGateBridge3, "GoldenGateBridge3", 1000, 480, 0, 0, true, Constants.DEPTHBRIDGESPRITES);
            new CGameSprite(ESpriteCode.GoldenGateBridge4, "GoldenGateBridge4", 1120, 480, 0, 0, true, Constants.DEPTHBRIDGESPRITES);
            // GoldenGateBridge5 is the only bridge sprite whose third number is not zero.
            new CGameSprite(ESpriteCode.GoldenGateBridge5, "GoldenGateBridge5", 40, 40, 1, 0, true, Constants.DEPTHBRIDGESPRITES);
            new CGameSprite(ESpriteCode.RainbowBridge, "RainbowBridgeSprite", 960, 200, 0, 0, true, Constants.DEPTHBRIDGESPRITES);

            //Bridges
            new CGameSprite(ESpriteCode.BrickBridge4x2, "*BrickBridge4x2Sprite", 160, 80, 0, 0, true, Constants.DEPTHBRIDGESPRITES); // Con relleno
            // The brick bridge sizes, 160 by 80 and 240 by 120, are each 40 times the figures in
            // their code names.
            new CGameSprite(ESpriteCode.BrickBridge6x3, "*BrickBridge6x3Sprite", 240, 120, 0, 0, true, Constants.DEPTHBRIDGESPRITES); // Con relleno
        }


        // Se prepara la información para la pantalla del editor de mapas
        // Organiza en objetos tipo diccionario las tipologías de los bloques y los sprites
        public static void OrganizeElementsForLevelEditor()
        {
            // Se organizan en bloques lógicos los bloques del juego
            EditorBlocksDicctionary = new Dictionary<string, List<CGameBlock>>();
            // The category keys are fixed strings, and the loop below indexes by the same
            // literals. Adding or renaming a category needs a change in both places, or the
            // Dictionary indexer throws KeyNotFoundException.
            EditorBlocksDicctionary.Add("Blocks", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("BlocksSmall", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("SlopesBottom", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("SlopesTopAndDouble", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("Beams", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("Decoration", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("Doors", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("Special", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("Laser", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("MobilePlatformPath", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("NatureGrass", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("NatureStones", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("NatureStonesGrey", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("Meccano", new List<CGameBlock>());
            EditorBlocksDicctionary.Add("Bridges", new List<CGameBlock>());
            // Objetos auxiliares que no se incluirán
            foreach (CGameBlock CurrentBlock in GameBlocksList)
            {
                // Ten helper codes are skipped outright: the BrickBig side and column pieces, and
                // the second variant of each grass and slope grass. They stay in GameBlocksList
                // and can still be found through GetGameBlockByCode.
                if (CurrentBlock.Code != EBlockCode.BrickBigLeft && CurrentBlock.Code != EBlockCode.BrickBigRight && CurrentBlock.Code != EBlockCode.BrickBigColumn &&                    
                    CurrentBlock.Code != EBlockCode.Grass2 && CurrentBlock.Code != EBlockCode.Grass2Right && CurrentBlock.Code != EBlockCode.Grass2Left &&
                    CurrentBlock.Code != EBlockCode.SlopeGrassLeftA2 && CurrentBlock.Code != EBlockCode.SlopeGrassLeftB2 &&
                    CurrentBlock.Code != EBlockCode.SlopeGrassRightA2 && CurrentBlock.Code != EBlockCode.SlopeGrassRightB2) 
                {
                    if ((int)CurrentBlock.Code >= 150000 && (int)CurrentBlock.Code <= 159999)
                    {
                        // The category comes from the numeric value of the code. The ranges are
                        // inclusive and do not overlap, so exactly one branch matches. For
                        // example, a code of 155000 goes to BlocksSmall and 205000 goes to
                        // SlopesBottom.
                        EditorBlocksDicctionary["BlocksSmall"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 200000 && (int)CurrentBlock.Code <= 209999)
                    {
                        EditorBlocksDicctionary["SlopesBottom"].Add(CurrentBlock);

                    }
                    else if ((int)CurrentBlock.Code >= 250000 && (int)CurrentBlock.Code <= 309999)
                    {
                        // This range runs from 250000 to 309999, six ten-thousand bands, and is
                        // the widest block range tested.
                        EditorBlocksDicctionary["SlopesTopAndDouble"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 350000 && (int)CurrentBlock.Code <= 359999)
                    {
                        EditorBlocksDicctionary["Beams"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 400000 && (int)CurrentBlock.Code <= 409999)
                    {
                        EditorBlocksDicctionary["Decoration"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 500000 && (int)CurrentBlock.Code <= 509999)
                    {
                        EditorBlocksDicctionary["Doors"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 550000 && (int)CurrentBlock.Code <= 559999)
                    {
                        EditorBlocksDicctionary["Special"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 600000 && (int)CurrentBlock.Code <= 609999)
                    {
                        EditorBlocksDicctionary["Laser"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 650000 && (int)CurrentBlock.Code <= 659999)
                    {
                        EditorBlocksDicctionary["MobilePlatformPath"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 700000 && (int)CurrentBlock.Code <= 709999)
                    {
                        EditorBlocksDicctionary["NatureGrass"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 750000 && (int)CurrentBlock.Code <= 769999)
                    {
                        // NatureStones spans 750000 to 769999 and NatureStonesGrey spans 800000 to
                        // 819999, twenty thousand codes each.
                        EditorBlocksDicctionary["NatureStones"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 800000 && (int)CurrentBlock.Code <= 819999)
                    {
                        EditorBlocksDicctionary["NatureStonesGrey"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 850000 && (int)CurrentBlock.Code <= 859999)
                    {
                        EditorBlocksDicctionary["Meccano"].Add(CurrentBlock);
                    }
                    else if ((int)CurrentBlock.Code >= 900000 && (int)CurrentBlock.Code <= 909999)
                    {
                        EditorBlocksDicctionary["Bridges"].Add(CurrentBlock);
                    }
                    else // Incluye todas las variaciones de rojo, azul, verde y blanco
                    {
                        // Any code outside every range lands here. That includes gaps such as
                        // 160000 to 199999 or 410000 to 499999, and any code below 150000.
                        EditorBlocksDicctionary["Blocks"].Add(CurrentBlock);
                    }
                }                
            }

            // Se organizan en bloques lógicos los sprites del juego del juego
            EditorSpritesDicctionary = new Dictionary<string, List<CGameSprite>>();
            // The sprite keys work the same way: every literal indexed in the loop below is added
            // here first.
            EditorSpritesDicctionary.Add("Sprites", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("Illumination", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("Decoration", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("MeccanoDecoration", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("BlockMedium", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("BlockMediumAlt", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("BlockMediumExtra", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("Bridges", new List<CGameSprite>());
            EditorSpritesDicctionary.Add("EndDoor", new List<CGameSprite>());           

            foreach (CGameSprite CurrentSprite in GameSpritesList)
            {
                // Sprites on this list are defined for play but never offered in the editor. They
                // are the bonuses, LavaDrop, Saw, CircularSpikesBall, CannonBall, both shot
                // lasers, the four laser beams, the falling and broken block pieces,
                // QuestionBlockAnimation, all light effects, SpotlightMobilePart, the robotic arm
                // parts, the Inverse gears, Fan2 and WindTurbine2.
                if (CurrentSprite.Code != ESpriteCode.BonusChip && CurrentSprite.Code != ESpriteCode.BonusChipX10 && CurrentSprite.Code != ESpriteCode.BonusBattery &&
                    CurrentSprite.Code != ESpriteCode.BonusLives && CurrentSprite.Code != ESpriteCode.BonusInvulnerability && CurrentSprite.Code != ESpriteCode.BonusLaser &&
                    CurrentSprite.Code != ESpriteCode.BonusLightBulb &&
                    CurrentSprite.Code != ESpriteCode.LavaDrop && CurrentSprite.Code != ESpriteCode.Saw &&
                    CurrentSprite.Code != ESpriteCode.CircularSpikesBall && CurrentSprite.Code != ESpriteCode.CannonBall && CurrentSprite.Code != ESpriteCode.RobotLaser && CurrentSprite.Code != ESpriteCode.EnemyLaser &&
                    CurrentSprite.Code != ESpriteCode.LaserHorizontalRed && CurrentSprite.Code != ESpriteCode.LaserVerticalRed && CurrentSprite.Code != ESpriteCode.LaserHorizontalGreen && CurrentSprite.Code != ESpriteCode.LaserVerticalGreen &&
                    CurrentSprite.Code != ESpriteCode.FallingBlockFloor && CurrentSprite.Code != ESpriteCode.FallingBlockCeiling && CurrentSprite.Code != ESpriteCode.BrokenBlockPiece &&
                    CurrentSprite.Code != ESpriteCode.QuestionBlockAnimation &&                     
                    CurrentSprite.Code != ESpriteCode.Light1 && CurrentSprite.Code != ESpriteCode.Light1B && CurrentSprite.Code != ESpriteCode.Light2 && CurrentSprite.Code != ESpriteCode.LightWeak &&
                    CurrentSprite.Code != ESpriteCode.BalancedLampLightRight && CurrentSprite.Code != ESpriteCode.BalancedLampLightLeft && CurrentSprite.Code != ESpriteCode.FluorescentLampLight &&
                    CurrentSprite.Code != ESpriteCode.SpotlightLight && CurrentSprite.Code != ESpriteCode.LeverLight && CurrentSprite.Code != ESpriteCode.SubmarineLight &&
                    CurrentSprite.Code != ESpriteCode.SpotlightMobilePart &&
                    CurrentSprite.Code != ESpriteCode.RoboticArm1 && CurrentSprite.Code != ESpriteCode.RoboticArm2 && CurrentSprite.Code != ESpriteCode.RoboticArm3 && CurrentSprite.Code != ESpriteCode.RoboticArm4 && CurrentSprite.Code != ESpriteCode.RoboticArm5 &&
                    CurrentSprite.Code != ESpriteCode.GearInverse && CurrentSprite.Code != ESpriteCode.GearDarkInverse &&
                     CurrentSprite.Code != ESpriteCode.Fan2 && CurrentSprite.Code != ESpriteCode.WindTurbine2)
                {

                    if ((int)CurrentSprite.Code >= 400000 && (int)CurrentSprite.Code <= 400410)
                    {
                        // The sprite ranges are narrower and irregular, but none of them overlap,
                        // so the order in which they are tested never changes the result. For
                        // example, 400300 goes to Illumination, 500000 to Decoration and 700010 to
                        // BlockMedium.
                        EditorSpritesDicctionary["Illumination"].Add(CurrentSprite);
                    }
                    else if ((int)CurrentSprite.Code >= 450000 && (int)CurrentSprite.Code <= 550103)
                    {
                        EditorSpritesDicctionary["Decoration"].Add(CurrentSprite);
                    }
                    else if ((int)CurrentSprite.Code >= 600101 && (int)CurrentSprite.Code <= 650706)
                    {
                        EditorSpritesDicctionary["MeccanoDecoration"].Add(CurrentSprite);
                    }
                    else if ((int)CurrentSprite.Code >= 700001 && (int)CurrentSprite.Code <= 700016)
                    {
                        EditorSpritesDicctionary["BlockMedium"].Add(CurrentSprite);
                    }
                    else if ((int)CurrentSprite.Code >= 700101 && (int)CurrentSprite.Code <= 700116)
                    {
                        EditorSpritesDicctionary["BlockMediumAlt"].Add(CurrentSprite);
                    }
                    else if ((int)CurrentSprite.Code >= 700201 && (int)CurrentSprite.Code <= 700204)
                    {
                        EditorSpritesDicctionary["BlockMediumExtra"].Add(CurrentSprite);
                    }
                    else if ((int)CurrentSprite.Code >= 750001 && (int)CurrentSprite.Code <= 750202)
                    {
                        EditorSpritesDicctionary["Bridges"].Add(CurrentSprite);
                    }

                    else if ((int)CurrentSprite.Code >= 309900 && (int)CurrentSprite.Code <= 309902)
                    {
                        // The EndDoor range, 309900 to 309902, is tested last but overlaps no
                        // other range, so moving it earlier would not change any result.
                        EditorSpritesDicctionary["EndDoor"].Add(CurrentSprite);
                    }
                    else
                    {
                        // Codes outside every range fall through to the general Sprites category;
                        // for example, 100000 or 700050 both land here.
                        EditorSpritesDicctionary["Sprites"].Add(CurrentSprite);
                    }
                }
            }
        }
    }
}
