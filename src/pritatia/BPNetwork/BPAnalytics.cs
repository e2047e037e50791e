/*
 * Sets up a text log under Assets/BPAnalytics named after the given name plus .txt, and writes the
 * header to it only when analytics are enabled.
 */
using System.IO;
using UnityEngine;

using pritatia.NEAT;

namespace pritatia.BPNetwork
{
    public class BPAnalytics : NEATanalytics
    {
        #region variables

        //Analytics
        private string path = "Assets/BPAnalytics/";

        #endregion

        #region constructor

        public BPAnalytics(string _filename, string fileHeader = "", bool _writeAnalytics = true)
        {
            filename = _filename + ".txt";
            completeName = this.path + filename;

            writeAnalytics = _writeAnalytics;
            if (this.writeAnalytics == true)
            {
                // WriteAllText replaces any existing file of the same name.
                File.WriteAllText(this.completeName, fileHeader);
            }
        }
        #endregion
    }
}
