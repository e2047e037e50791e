/*
 * Stores evolved NEAT objects on disk. Save writes an object with a BinaryFormatter into
 * Application.streamingAssetsPath, under the given name with the type's name as a lower-case
 * extension: Population.Epoch saves its champion as "Gen 4 - HighFit 310.organism" and the whole
 * population beside it as "Gen 4 - HighFit 310.population", so the two never overwrite each other.
 * CompanionNEAT.Start loads a brain back by reading streamingAssetsPath + "/" + brainName and
 * deserializing the stream, so brainName is the file name with its ".organism" extension.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace pritatia.NEAT
{
    /// <summary>
    /// Saves organisms, populations and other serializable NEAT objects to the StreamingAssets folder.
    /// </summary>
    public static class NEATDATABASE
    {
        /// <summary>
        /// Serializes _obj with a BinaryFormatter (the object is the root of the stream) into
        /// Application.streamingAssetsPath + "/" + _name + "." + the lower-case type name, for example
        /// "Gen 4 Champion with Fitness - 250.organism". The folder is created when missing, and an
        /// existing file of that name is replaced.
        /// </summary>
        public static void Save<T>(T _obj, string _name)
        {
            string folder = Application.streamingAssetsPath;
            string path = folder + "/" + _name + "." + typeof(T).Name.ToLowerInvariant();

            Directory.CreateDirectory(folder);
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(file, _obj);
            }

            Debug.Log("Saved " + typeof(T).Name + " to " + path);
        }
    }
}
