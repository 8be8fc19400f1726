/*
 * Keeps the current save game in memory and moves it to and from disk; one instance survives scene
 * loads and any duplicate destroys itself. Loading a save folder reads its metadata file and every
 * level file into memory without entering any level. Levels are later handed out one at a time as
 * copies. Saving captures a snapshot of the live level, writes the metadata file, then writes
 * every level held in memory into the folder. All files use BinaryFormatter with a persistence
 * context, and level data also needs the ITuningDefinition surrogate in both directions.
 */
using Assets.Scripts.Service.Persistence;
using static Assets.Scripts.Service.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Assets.Scripts.Service
{
    /// <summary>
    /// This class handles storing and loading data
    /// that persists between runs of the game:  the most
    /// important pieces of information are SAVE GAME REFERENCES.
    /// </summary>
    [DisallowMultipleComponent]
    public class GlobalGameData : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances destroy their own game object and
        /// leave this unchanged.
        /// </summary>
        private static GlobalGameData sInstance = null;

        public const string kLevelFileSuffix = ".lvl";
        public const string kMetaDataFileName = "metadata.bin";

        public static GlobalGameData Instance
        {
            get
            {
                return sInstance;
            }
        }

        /// <summary>
        /// The TuningService on the same game object, fetched in Awake; null until the kept
        /// instance has woken.
        /// </summary>
        private static TuningService sTuning;
        public static TuningService Tuning
        {
            get { return sTuning; }
        }

        // Alive state of current save game
        private string mCurrentSaveFileDirectory;
        private SaveFileMetaData mCurrentSaveMetaData = new SaveFileMetaData();
        /// <summary>
        /// Keyed by level file name, as built by ConvertLevelNameToFileName; filled from disk by
        /// LoadSaveFile and by SaveEntireGame's snapshot of the live level, and written out in full
        /// on each save.
        /// </summary>
        private Dictionary<string, LevelSaveData> mCurrentLevelsData = new Dictionary<string, LevelSaveData>();

        public SaveFileMetaData CurrentSaveMetaData
        {
            get { return mCurrentSaveMetaData; }
        }

        private void Awake()
        {
            if (sInstance == null)
            {
                sInstance = this;
            }
            else if (sInstance != this)
            {
                Destroy(gameObject);
                return;
            }

            // Reached only by the kept instance, so the tuning lookup and the static build, layer
            // and mask tables are set up once.
            sTuning = GetComponent<TuningService>();

            Utils.BuildInfo.Init();
            LayersMasks.Init();
            Layers.Init();

            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Removes a save folder and everything in it; a null name or a folder that does not exist
        /// is ignored, and nothing held in memory for the current save changes.
        /// </summary>
        public void DeleteSaveFile( string saveFolderName)
        {
            if (saveFolderName == null )
            {
                return;
            }

            string saveGamesDir = Constants.GetFullSaveGameDirectoryPath();
            string levelDir = saveGamesDir + "/" + saveFolderName;

            if (!Directory.Exists(levelDir))
            {
                return;
            }

            Directory.Delete(levelDir, true);
        }
        /// <summary>
        /// Load a save file, but dont load the levels stored in it.
        /// This sets us up for actually loading levels.
        /// </summary>
        public bool LoadSaveFile(string saveFolderName)
        {
            if(saveFolderName == null )
            {
                return false;
            }

            string saveGamesDir = Constants.GetFullSaveGameDirectoryPath();
            string levelDir = saveGamesDir + "/" + saveFolderName;

            if (!Directory.Exists(levelDir))
            {
                return false;
            }

            FileStream file = null;
            try
            {
                // Stored before any file is read so the error message can name the folder; reset
                // to null if loading fails.
                mCurrentSaveFileDirectory = saveFolderName;
                // The save's levels replace those of the game played before.
                mCurrentLevelsData.Clear();

                // Every file in the folder is read: the metadata file by its fixed name, and any
                // other file as one level keyed by its own file name.
                string[] savefiles = Directory.GetFiles(levelDir);

                foreach (string fi in savefiles)
                {
                    string fileName = Path.GetFileName(fi);
                    file = File.Open(fi, FileMode.Open);

                    StreamingContext context = new StreamingContext(StreamingContextStates.Persistence);
                    BinaryFormatter bf = new BinaryFormatter(null, context);
                    // The binder is set before the branch, so both the metadata file and the level
                    // files resolve their types through it.
                    bf.Binder = new SaveGameSerializationBinder();
                    if (fileName.Equals(kMetaDataFileName))
                    {
                        mCurrentSaveMetaData = (SaveFileMetaData)bf.Deserialize(file);
                        // The folder name comes from where the save was found, not from the value
                        // stored in the file.
                        mCurrentSaveMetaData.FolderName = mCurrentSaveFileDirectory;
                    }
                    else
                    {
                        PersistenceSurrogateSelector psurrogate = new PersistenceSurrogateSelector();
                        psurrogate.AddSurrogate(typeof(ITuningDefinition), bf.Context, new TuningDefinitionSerializationSurrogate());
                        bf.SurrogateSelector = psurrogate;
                        mCurrentLevelsData[fileName] = (LevelSaveData)bf.Deserialize(file);
                        // OnLoad runs on each level as it is read, matching the state of the
                        // copies CopyForLoading makes.
                        mCurrentLevelsData[fileName].OnLoad();
                    }


                    file.Close();
                }
            }
            catch (Exception ex)
            {
                // Closes the file left open by the read that failed before reporting failure.
                file?.Close();
                Debug.LogError("Error while trying to load game" + mCurrentSaveFileDirectory + ": " + ex);
                mCurrentSaveFileDirectory = null;
                return false;
            }

            Debug.Log("Loaded game" + mCurrentSaveFileDirectory);
            return true;
        }

        /// <summary>
        /// Example: level "Forest" maps to "Forest.lvl"; the same names key mCurrentLevelsData when
        /// loading and when saving.
        /// </summary>
        public string ConvertLevelNameToFileName( string levelName)
        {
            return levelName + kLevelFileSuffix;
        }

        /// <summary>
        /// Save off important information about the game.
        /// </summary>
        [ContextMenu("Save Game")]
        public void SaveEntireGame()
        {
            // create a new save directory if this file doesn't have one already.
            if (mCurrentSaveFileDirectory == null)
            {
                // A game never saved or loaded gets a folder name built from the local date and
                // time, so each new game saves to its own folder; later saves reuse that folder
                // and overwrite its files.
                string dateStamp = System.DateTime.Now.ToString("MM_dd_yy_Hmmss");
                mCurrentSaveFileDirectory = "save_" + dateStamp;
            }

            string saveGamesDir = Constants.GetFullSaveGameDirectoryPath();
            string levelDir = saveGamesDir + "/" + mCurrentSaveFileDirectory;
            // A failed save removes only a folder it made, never an earlier save's.
            bool newLevelDir = !Directory.Exists(levelDir);
            FileStream file = null;

            try
            {
                // Creates the root save folder first if needed; both calls do nothing when the
                // folder already exists.
                Directory.CreateDirectory(saveGamesDir);
                Directory.CreateDirectory(levelDir);

                // save meta data for save game
                string metadataPath = levelDir + "/" + kMetaDataFileName;
                file = File.Open(metadataPath, FileMode.Create, FileAccess.Write);
                StreamingContext context = new StreamingContext(StreamingContextStates.Persistence);
                BinaryFormatter bf = new BinaryFormatter(null, context);

                mCurrentSaveMetaData.FolderName = mCurrentSaveFileDirectory;
                mCurrentSaveMetaData.TimeStamp = System.DateTime.Now.Ticks;
                // Cleared first so it names a level only when live level data was captured in this
                // save.
                mCurrentSaveMetaData.CurrentlyActiveLevelName = null;
                mCurrentSaveMetaData.BuildVersion = Utils.BuildInfo.Version;

                if (Services.Persistence != null)
                {
                    LevelSaveData currentLevelData = Services.Persistence.GetLevelSaveData();
                    if (currentLevelData != null)
                    {
                        string currentFileName = ConvertLevelNameToFileName(Services.Persistence.LevelName);
                        // Replaces any older snapshot of the same level.
                        mCurrentLevelsData[currentFileName] = CopyForLoading(currentLevelData);
                        mCurrentSaveMetaData.CurrentlyActiveLevelName = Services.Persistence.LevelName;
                    }
                }

                // The metadata is written and closed before any level file is opened.
                bf.Serialize(file, mCurrentSaveMetaData);
                file.Close();

                Debug.Log("Saved game meta data to " + metadataPath);

                // save level data
                BinaryFormatter bfw = new BinaryFormatter(null, context);

                PersistenceSurrogateSelector psurrogate = new PersistenceSurrogateSelector();
                psurrogate.AddSurrogate(typeof(ITuningDefinition), bfw.Context, new TuningDefinitionSerializationSurrogate());
                bfw.SurrogateSelector = psurrogate;

                // Every level held in memory is rewritten, not only the active one;
                // FileMode.Create truncates files that already exist.
                foreach ( var kvp in mCurrentLevelsData)
                {
                    string filePath = levelDir + "/" + kvp.Key;
                    file = File.Open(filePath, FileMode.Create, FileAccess.Write);
                    bfw.Serialize(file, kvp.Value);
                    file.Close();

                    Debug.Log("Saved level " + kvp.Key);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error while trying to save game: " + ex);
                file?.Close();
                // The recursive delete removes any partly written files along with the folder.
                if (newLevelDir)
                {
                    Directory.Delete(levelDir, true);
                }
            }
        }

        public LevelSaveData GetLevelSaveData(string levelName)
        {
            LevelSaveData ret;
            string fileName = ConvertLevelNameToFileName(levelName);

            // Returns a fresh copy on every call, so the caller may change it freely; null means
            // the current save holds no data for that level.
            if (mCurrentLevelsData.TryGetValue(fileName, out ret))
            {
                return CopyForLoading(ret);
            }

            return null;
        }

        /// <summary>
        /// A copy through the save's own serialization, ready for loading (OnLoad run), as a save
        /// read from disk is: the data kept here and the level's live objects never share the
        /// lists and objects of their fields, so play after a save (or a load) does not change it.
        /// </summary>
        private static LevelSaveData CopyForLoading(LevelSaveData data)
        {
            // The formatter is set up the same way as for level files on disk, so the copy passes
            // through the same surrogate as a real save and load.
            BinaryFormatter bf = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Persistence));
            PersistenceSurrogateSelector psurrogate = new PersistenceSurrogateSelector();
            psurrogate.AddSurrogate(typeof(ITuningDefinition), bf.Context, new TuningDefinitionSerializationSurrogate());
            bf.SurrogateSelector = psurrogate;
            using (MemoryStream stream = new MemoryStream())
            {
                bf.Serialize(stream, data);
                // Rewinds the stream so deserialization reads from the start of what was just
                // written.
                stream.Position = 0;
                LevelSaveData copy = (LevelSaveData)bf.Deserialize(stream);
                copy.OnLoad();
                return copy;
            }
        }

        void OnApplicationQuit()
        {
            return;
        }

        public List<SaveFileMetaData> GetAllSaveFiles()
        {
            List<SaveFileMetaData> ret = new List<SaveFileMetaData>();

            string[] subDirs = null;
            try
            {
                string saveGamesDir = Constants.GetFullSaveGameDirectoryPath();
                // A missing or unreadable save root gives an empty list instead of an exception.
                subDirs = Directory.GetDirectories(saveGamesDir);
            }
            catch
            {
                subDirs = null;
            }

            if (subDirs != null)
            {
                foreach (string subDir in subDirs)
                {
                    // Only subfolders containing a metadata file count as saves; one whose
                    // metadata fails to read is skipped without any message.
                    string metadataPath = subDir + "/" + kMetaDataFileName;
                    if (File.Exists(metadataPath))
                    {
                        FileStream file = null;
                        try
                        {
                            file = File.Open(metadataPath, FileMode.Open);
                            StreamingContext context = new StreamingContext(StreamingContextStates.Persistence);
                            BinaryFormatter bf = new BinaryFormatter(null, context);
                            bf.Binder = new SaveGameSerializationBinder();

                            SaveFileMetaData metaData = (SaveFileMetaData)bf.Deserialize(file);
                            // FolderName is taken from the folder's own name, as LoadSaveFile
                            // does.
                            metaData.FolderName = Path.GetFileName(subDir);
                            ret.Add(metaData);

                            file.Close();
                        }
                        catch
                        {
                            file?.Close();
                        }
                    }
                }
            }

            return ret;
        }
    }
}
