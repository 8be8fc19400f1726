using System;
using UnityEngine;

namespace Assets.Scripts.Service.Persistence
{
  /// <summary>
  /// Used to serialize additional data about the save, like the screenshot filepath and the time the save was created
  /// </summary>
  [Serializable]
  public class SaveFileMetaData : IComparable
  {
    /// <summary>
    /// Save version 0 is written with new metadata.
    /// </summary>
    public const string kDefaultSaveFolderName = "autosave";
    public const int kCurrentSaveVersion = 0;

    public string CurrentlyActiveLevelName;
    public string FolderName = kDefaultSaveFolderName;
    public string UserEnteredName = "Quick Save";
    public string ScreenshotPath;
    public long TimeStamp;
    public string BuildVersion;
    public int SaveVersion;

    public SaveFileMetaData()
    {
    }

    #region IComparable

    /// <summary>
    /// The comparison is reversed on TimeStamp, so sorting puts the newest save first. A
    /// non-metadata object compares as equal.
    /// </summary>
    public int CompareTo(object obj)
    {
      SaveFileMetaData otherMeta = obj as SaveFileMetaData;
      if (otherMeta == null)
      {
        return 0;
      }

      return otherMeta.TimeStamp.CompareTo(this.TimeStamp);
    }

    #endregion
  }
}
