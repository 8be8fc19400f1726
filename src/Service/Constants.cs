using UnityEngine;

namespace Assets.Scripts.Service
{
    public static class Constants
    {
        /// <summary>
        /// Save games live in a "Saves" folder under Application.persistentDataPath.
        /// </summary>
        public static string GetFullSaveGameDirectoryPath()
        {
            return Application.persistentDataPath + "/Saves";
        }
    }
}
