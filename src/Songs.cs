/*
 * Keeps the game's music in static fields: a table from EGameSong to Song filled by LoadSongs, the
 * song now playing, and one held for after a fade. Both song fields start null.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace ZenleMex
{
    public class Songs
    {
        public static SortedList<EGameSong, Song> GameSongs = new SortedList<EGameSong, Song>();
        public static Song SongToPlayAfterFade = null;
        public static Song CurrentSong = null;

        /// <summary>
        /// Adds every EGameSong key once, with None mapped to null, so a lookup of None gives no
        /// song. SortedList.Add throws on a key already present, so a second call fails on its
        /// first Add.
        /// </summary>
        public static void LoadSongs(ContentManager Content)
        {
            GameSongs.Add(EGameSong.None, null);
            GameSongs.Add(EGameSong.Title, Content.Load<Song>("Song_Title"));
            GameSongs.Add(EGameSong.Underground_RockPop, Content.Load<Song>("Song_1"));
            GameSongs.Add(EGameSong.Nature_Ambient, Content.Load<Song>("Song_2"));
            GameSongs.Add(EGameSong.Meccano_Chillout, Content.Load<Song>("Song_3"));
            GameSongs.Add(EGameSong.FinalAndBoss_TechnoTrance, Content.Load<Song>("Song_4"));
        }
    }
}
