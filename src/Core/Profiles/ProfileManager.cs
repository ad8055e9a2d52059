/*
 * Loads and saves the single player profile in a fixed file under ProfilesPath. LoadProfile either
 * reads that file or builds a fresh profile with a new device ID and saves it at once. Either way
 * CurrentProfile is set when it returns. SaveProfile writes the device ID as a root attribute and
 * lets the profile fill the rest. ProfilesPath must be set before either call, and SaveProfile
 * also needs CurrentProfile.
 */
using System;
using System.IO;
using System.Xml;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Profiles
{
    /// <summary>
    /// The player's profile lives in ProfilesPath/profile.xml (root "profile").
    /// </summary>
    public class ProfileManager
    {
        private const string ProfileFile = "profile.xml";
        private readonly ResourceManager _resources;

        public ProfileManager(ResourceManager resources)
        {
            _resources = resources;
        }

        public string ProfilesPath { get; set; }
        public PlayerProfile CurrentProfile { get; set; }

        /// <summary>
        /// Loads the saved profile; with none, or one that can't be read, a new profile is
        /// created and saved.
        /// </summary>
        public void LoadProfile()
        {
            // Path.Combine inserts the separator, so ProfilesPath may be given with or without a
            // trailing one.
            string file = Path.Combine(ProfilesPath, ProfileFile);
            var profile = new PlayerProfile();
            if (File.Exists(file))
            {
                try
                {
                    var root = _resources.GetFileAsSerializer(file, "profile");
                    profile.Load(root);
                    // The device ID is read from the root attribute that SaveProfile writes. A
                    // file without it gives an empty ID, not a new one.
                    profile.CurrentDeviceID = root.GetAttribute("device", "");
                    CurrentProfile = profile;
                    Logger.Log("Profile loaded: " + file, LogLevel.Log);
                    return;
                }
                catch (Exception e)
                {
                    // Only XML, format and null-reference errors count as an unreadable profile.
                    // Any other exception, such as an I/O failure, propagates unchanged.
                    if (!(e is XmlException || e is NullReferenceException || e is FormatException))
                        throw;
                    Logger.Log("Profile " + file + " can't be read (" + e.Message + "); a new one is created", LogLevel.Error);
                    // A fresh profile replaces any fields that Load filled before it failed.
                    profile = new PlayerProfile();
                }
            }
            // Only a created profile gets a new GUID. A loaded one keeps the stored device ID.
            profile.CurrentDeviceID = Guid.NewGuid().ToString();
            CurrentProfile = profile;
            // Saving at once writes the new profile and its device ID to disk, replacing an
            // unreadable file.
            SaveProfile();
            Logger.Log("Profile created: " + file, LogLevel.Log);
        }

        public void SaveProfile()
        {
            // CreateDirectory does nothing when the folder exists, so the first save also creates
            // it.
            Directory.CreateDirectory(ProfilesPath);
            var root = _resources.GetSerializer("profile");
            // A null device ID is written as an empty string. LoadProfile reads that back as an
            // empty ID.
            root.SetAttribute("device", CurrentProfile.CurrentDeviceID ?? "");
            CurrentProfile.Save(root);
            _resources.WriteFileContents(Path.Combine(ProfilesPath, ProfileFile), root.GetAsString("\n"));
        }
    }
}
