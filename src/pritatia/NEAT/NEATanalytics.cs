/*
 * Writes a plain-text log of a NEAT run. The constructor names the file after the given name plus
 * ".txt", creates its folder under Assets/ when missing and starts the file with the header; Add then
 * appends each entry as it comes. Training sessions (TrainCompanion, TrainCompanionGroup) log to
 * Assets/NEATAnalytics/, and analyses of a saved organism played by CompanionNEAT go to
 * Assets/NEATAnalytics/Organism Analysis/. When writeAnalytics is off nothing touches the disk.
 * Callers stamp the date and time into the name themselves, so every run gets its own file.
 * BPAnalytics derives from this class and sets the same fields for its own folder.
 */
using System.IO;

namespace pritatia.NEAT
{
    /// <summary>
    /// Text log of a NEAT training session or of a saved organism's performance.
    /// </summary>
    public class NEATanalytics
    {
        /// <summary>
        /// Folder of training-session logs, relative to the working directory (the Unity project
        /// folder in the editor).
        /// </summary>
        private const string sessionPath = "Assets/NEATAnalytics/";
        /// <summary>
        /// Folder of the analyses written while a saved organism is played.
        /// </summary>
        private const string organismPath = "Assets/NEATAnalytics/Organism Analysis/";

        /// <summary>
        /// File name, with the ".txt" extension.
        /// </summary>
        protected string filename;
        /// <summary>
        /// Folder and file name that Add appends to.
        /// </summary>
        protected string completeName;
        /// <summary>
        /// When false the log is disabled: no file is created and Add does nothing.
        /// </summary>
        protected bool writeAnalytics;

        /* Constructors */

        /// <summary>
        /// Leaves every field unset and writes nothing; used by derived logs such as BPAnalytics,
        /// which fill in the fields themselves.
        /// </summary>
        public NEATanalytics()
        {
        }

        /// <summary>
        /// Starts the log file "_name.txt" with _header.
        /// </summary>
        /// <param name="_name">File name without extension; callers append a timestamp.</param>
        /// <param name="_header">Text written at the top of the file, such as the run's settings.</param>
        /// <param name="_writeAnalytics">When false nothing is written, now or by Add.</param>
        /// <param name="_organismAnalysis">True for the analysis of a saved organism (written to the
        /// Organism Analysis folder), false for a training session log.</param>
        public NEATanalytics(string _name, string _header, bool _writeAnalytics, bool _organismAnalysis)
        {
            filename = _name + ".txt";
            completeName = (_organismAnalysis ? organismPath : sessionPath) + filename;

            writeAnalytics = _writeAnalytics;
            if (writeAnalytics)
            {
                // The name may carry a folder of its own (a brain name such as "Run 3/Gen 5.organism"),
                // so the folder is taken from the complete name.
                Directory.CreateDirectory(Path.GetDirectoryName(completeName));
                File.WriteAllText(completeName, _header);
            }
        }

        /* Functions */

        /// <summary>
        /// Appends _entry to the end of the file as it is (callers end their entries with
        /// Environment.NewLine). Does nothing when writeAnalytics is false.
        /// </summary>
        public void Add(string _entry)
        {
            if (writeAnalytics)
            {
                File.AppendAllText(completeName, _entry);
            }
        }
    }
}
