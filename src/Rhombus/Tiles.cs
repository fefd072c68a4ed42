/*
 * Builds an 8x8 grid of Tile components found by child names such as A1 to H8, and lists the tiles
 * around a named tile. All 64 children must exist under sceneBoard, or Find returns null and
 * GetComponent throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rhombus
{
    public class Tiles
    {
        /// <summary>
        /// The grid is indexed [letter, number] from zero: tiles[0, 0] is A1 and tiles[7, 7] is H8.
        /// </summary>
        Tile[,] tiles;

        public Tiles()
        {
            tiles = new Tile[8, 8];

            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    // y supplies the letter and x the digit, so numberToAlpha(2) + "3" finds C3
                    // and stores it at [2, 2].
                    tiles[y, x] = GameController.Instance.sceneBoard.Find(numberToAlpha(y) + "" + (x + 1)).GetComponent<Tile>();
                }
            }
        }

        /// <summary>
        /// Finding neighbors of given tile
        /// </summary>
        /// <param name="tileName"></param>
        /// <returns></returns>
        public List<Tile> getNeighbours(string tileName)
        {
            // Only two characters are read, and a second character that is not a digit makes
            // int.Parse throw.
            char xC = tileName[0];
            char yC = tileName[1];

            // For "C5", 'C' gives 3, so x is 2 and y is 4.
            int x = alphaToNumber(xC) - 1;
            int y = int.Parse(yC.ToString()) - 1;

            List<Tile> list_temp = new List<Tile>();
            
            //up
            if (x <= 7 && y + 1 <= 7)
            {
                // Each check covers only the changed index, assuming x and y are already 0 to 7;
                // up means the next digit, so C5 goes to C6.
                Tile t = tiles[x, y + 1] == null ? null : tiles[x, y + 1];
                if (t != null)
                    list_temp.Add(t);
            }

            //down
            if (x <= 7 && y - 1 >= 0)
            {
                Tile t = tiles[x, y - 1] == null ? null : tiles[x, y - 1];
                if (t != null)
                    list_temp.Add(t);
            }

            //right
            if (x + 1 <= 7 && y <= 7)
            {
                Tile t = tiles[x + 1, y] == null ? null : tiles[x+1,y];
                if (t != null)
                    list_temp.Add(t);
            }

            //left
            if (x - 1 >= 0 && y <= 7)
            {
                Tile t = tiles[x - 1, y] == null ? null : tiles[x - 1, y];
                if (t != null)
                    list_temp.Add(t);
            }
            //up right
            if (x + 1 <= 7 && y + 1 <= 7)
            {
                Tile t = tiles[x + 1, y + 1] == null ? null : tiles[x + 1, y + 1];
                if (t != null)
                    list_temp.Add(t);
            }
            //down right
            if (x + 1 <= 7 && y - 1 >= 0)
            {
                Tile t = tiles[x + 1, y - 1] == null ? null : tiles[x + 1, y - 1];
                if (t != null)
                    list_temp.Add(t);
            }
            //up left
            if (x - 1 >= 0 && y + 1 <= 7)
            {
                Tile t = tiles[x - 1, y + 1] == null ? null : tiles[x - 1, y + 1];
                if (t != null)
                    list_temp.Add(t);
            }
            //down left
            if (x - 1 >= 0 && y - 1 >= 0)
            {
                Tile t = tiles[x - 1, y - 1] == null ? null : tiles[x - 1, y - 1];
                if (t != null)
                    list_temp.Add(t);
            }
            
            // The order is up, down, right, left, then the diagonals; A1 yields A2, B1 and B2, an
            // edge tile yields five and an inner tile eight.
            return list_temp;
        }

        /// <summary>
        /// Convert Alpha to number
        /// </summary>
        /// <param name="letter">the letter</param>
        /// <returns></returns>
        int alphaToNumber(char letter)
        {
            // 'A' and 'a' give 1 and 'H' gives 8, since 'A' is code 65.
            return char.ToUpper(letter) - 64;
        }

        /// <summary>
        /// Convert number to Alpha
        /// </summary>
        /// <param name="number">the number</param>
        /// <param name="isCaps"></param>
        /// <param name="toUpper"></param>
        /// <returns></returns>
        string numberToAlpha(int number, bool isCaps = false, bool toUpper = true)
        {
            // This is bijective base 26 with the most significant letter first: 0 is "A", 7 is "H"
            // and 26 is "AA", while a negative number gives an empty string.
            string alphaLetter = string.Empty;
            // isCaps picks a lowercase base, but toUpper sets the final case, so default calls
            // return uppercase.
            char firstChar = isCaps ? 'a' : 'A';
            for (; number >= 0; number /= 26, --number)
                alphaLetter = (char)(firstChar + (number % 26)) + alphaLetter;

            return toUpper ? alphaLetter.ToUpper() : alphaLetter.ToLower();
        }
    }
}
