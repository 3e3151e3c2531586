/*
 * Stores a studio's name, ID and games, with setters private to the class, and builds display-name
 * arrays from studio lists. The two static helpers put a "-" placeholder first and give each later
 * name one more trailing space than the one before, so repeated names still come out as distinct
 * strings.
 */
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Studio that holds information about the organisation
    /// </summary>
    public class Studio
    {
        public Studio(string name, string id, List<Game> games)
        {
            Name = name;
            ID = id;
            Games = games;
        }

        public string Name
        {
            get; private set;
        }

        public string ID
        {
            get; private set;
        }

        public List<Game> Games
        {
            get; private set;
        }

        public static string[] GetStudioNames(List<Studio> studios, bool addFirstEmpty = true)
        {
            // A null list gives just the placeholder, whichever value addFirstEmpty has.
            if (studios == null)
            {
                return new string[] { "-" };
            }

            if (addFirstEmpty)
            {
                string[] studioNames = new string[studios.Count + 1];
                studioNames[0] = "-";
                string addCharString = string.Empty;
                for (int i = 0; i < studios.Count; i++)
                {
                    Studio studio = studios[i];
                    studioNames[i + 1] = studio.Name + addCharString;
                    // Studios named "A", "A" and "B" become "A", "A " and "B  ", after the
                    // placeholder when it is requested.
                    addCharString += " ";
                }

                return studioNames;
            }
            else
            {
                string[] studioNames = new string[studios.Count];
                string addCharString = string.Empty;
                for (int i = 0; i < studios.Count; i++)
                {
                    Studio studio = studios[i];
                    studioNames[i] = studio.Name + addCharString;
                    addCharString += " ";
                }

                return studioNames;
            }
        }

        /// <summary>
        /// The index must be a valid position in studios; null studios or a null game list give
        /// just the placeholder, and games get the same trailing-space suffixes as studios.
        /// </summary>
        public static string[] GetGameNames(int index, List<Studio> studios)
        {
            if (studios == null || studios[index].Games == null)
            {
                return new string[] { "-" };
            }

            string[] gameNames = new string[studios[index].Games.Count + 1];
            gameNames[0] = "-";
            string addCharString = string.Empty;
            for (int i = 0; i < studios[index].Games.Count; i++)
            {
                Game game = studios[index].Games[i];
                gameNames[i + 1] = game.Name + addCharString;
                addCharString += " ";
            }
            return gameNames;
        }
    }
}
