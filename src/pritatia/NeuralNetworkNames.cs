/*
 * Builds a save name from a base name wrapped in unpadded day_month and hour_minute stamps, so
 * calls within the same minute give the same name.
 */
using System;

namespace pritatia
{
    public class NeuralNetworkNames
    {
        public NeuralNetworkNames()
        {

        }

        public static string GenerateName(string saveName = "NeuralNetwork" )
        {
            return "(" + DateTime.Now.Day + "_" + DateTime.Now.Month + ")" + saveName + "(" + DateTime.Now.Hour + "_" + DateTime.Now.Minute + ")";
        }
    }
}
