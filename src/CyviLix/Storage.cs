/*
 * Loads and saves the settings file through a state machine that Update moves forward at most one
 * step per call, so the device selector and the container open can finish asynchronously across
 * frames. StartLoading or StartSaving arms it from NotUsing. Update then opens the container,
 * first selecting a device when none is held, runs Load or Save, disposes the container and
 * returns to NotUsing. A load that finds no file chains straight into a save. Failures and a
 * refused device leave it in NeverUsing, which only Init resets, and show a message through
 * DynamicScreen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using AirportAnarchy;

namespace CyviLix
{
    static class Storage
    {
        const string STORAGE_VER = "v0.01-20130210-AATLR"; // Version added for easier debugging. Not really needed.

        public static StorageState storageState;
        public static StorageFunction storageFunction;

        static StorageDevice storageDevice;
        public static string filename = "AA_Settings.xml";
        public static string containerName = "AirportAnarchyTLR_SAVE";

        static StorageContainer storageContainer;

        /// <summary>
        /// Shared by the selector step and the container-open step; each polls IsCompleted on it in
        /// later Update calls.
        /// </summary>
        static IAsyncResult asyncResult;

        static PlayerIndex sPlayer;

        /// <summary>
        /// Set once the selector has returned. A null device after that means the selector gave
        /// back no device, not that selection never began.
        /// </summary>
        static bool hasStorageDevice;
        /// <summary>
        /// Reset only by Init, so disconnects add up over the whole session.
        /// </summary>
        static int numFails; 

        /// <summary>
        /// Set when a load finds no file, so the finally block turns the finished load into a save
        /// of the current data.
        /// </summary>
        static bool doSave;

        /// <summary>
        /// Stays true until a load finds an existing file.
        /// </summary>
        public static bool IsFirstRun;

        public static void Init(PlayerIndex thePlayer)
        {
            storageState = StorageState.NotUsing;
            storageFunction = StorageFunction.Nothing;
            sPlayer = thePlayer;
            hasStorageDevice = false;

            doSave = false;
            numFails = 0; // For dealing with disconnects, if it happens more than twice, storage fails completely....

            IsFirstRun = true;
        }

        public static void Update()
        {
            try
            {
                // Does nothing until StartLoading or StartSaving has set a function.
                if (storageFunction != StorageFunction.Nothing)
                {
                    switch (storageState)
                    {

                        case StorageState.ReadyToSelectStorageDevice:
                            // Waits until the Guide is closed before opening the device selector.
                            if (!Guide.IsVisible)
                            {
                                asyncResult = StorageDevice.BeginShowSelector(sPlayer, null, null);
                                storageState = StorageState.SelectingStorageDevice;
                            }
                            break;

                        case StorageState.SelectingStorageDevice:
                            if (asyncResult.IsCompleted)
                            {
                                storageDevice = StorageDevice.EndShowSelector(asyncResult);
                                storageState = StorageState.ReadyToOpenStorageContainer;
                                hasStorageDevice = true;
                            }
                            break;

                        case StorageState.ReadyToOpenStorageContainer:
                            // A null device with hasStorageDevice set came back from the selector,
                            // so storage is turned off for the session. A null device without it
                            // has not been selected yet, so selection starts.
                            if (storageDevice == null)
                            {
                                if (hasStorageDevice)
                                {
                                    DynamicScreen.SetupScreen(GameState.Dynamic, Color.Yellow, new string[] { "You haven't selected a storage device", "Loading and saving is disabled",
                                                                                                              " ", "Please restart game if you wish to save"} );
                                    hasStorageDevice = false;
                                    Game1.State = GameState.Dynamic;
                                    storageState = StorageState.NeverUsing;
                                }
                                else
                                {
                                    hasStorageDevice = false;
                                    storageDevice = null;
                                    storageState = StorageState.ReadyToSelectStorageDevice;
                                }
                            }
                            else if (!storageDevice.IsConnected)
                            {
                                // With numFails at 0 or 1, the disconnect clears the device and
                                // returns to NotUsing, so the next Start call selects a device
                                // again. On the third disconnect, numFails is 2 and storage is
                                // disabled.
                                if (numFails < 2)
                                {
                                    DynamicScreen.SetupScreen(GameState.Dynamic, Color.Yellow, new string[] { "Storage device is disconnected", "Please reconnect storage device before continuing" });
                                    hasStorageDevice = false;
                                    numFails++;
                                    Game1.State = GameState.Dynamic;
                                    hasStorageDevice = false;
                                    storageDevice = null;
                                    storageState = StorageState.NotUsing;
                                }
                                else
                                {
                                    DynamicScreen.SetupScreen(GameState.Dynamic, Color.Yellow, new string[] { "Storage device is disconnected", "Loading and saving is now disabled",
                                                                                                             " ", "To load/save you will need to relaunch the game" });
                                    storageState = StorageState.NeverUsing;
                                    Game1.State = GameState.Dynamic;
                                }
                            }
                            else
                            {
                                asyncResult = storageDevice.BeginOpenContainer(containerName, null, null);
                                storageState = StorageState.OpeningStorageContainer;
                            }
                            break;

                        case StorageState.OpeningStorageContainer:
                            if (asyncResult.IsCompleted)
                            {
                                storageContainer = storageDevice.EndOpenContainer(asyncResult);
                                storageState = StorageState.ReadyToUse;
                            }
                            break;

                        case StorageState.ReadyToUse:
                            // A container that failed to open sends the machine back to open it
                            // again.
                            if (storageContainer == null)
                            {
                                storageState = StorageState.ReadyToOpenStorageContainer;
                            }
                            else
                            {
                                try
                                {
                                    if (storageFunction == StorageFunction.Saving)
                                    {
                                        // Removes the old file first, so CreateFile always writes
                                        // a fresh one.
                                        DeleteExisting();
                                        Save();
                                    }
                                    else if (storageFunction == StorageFunction.Loading)
                                    {
                                        if (storageContainer.FileExists(filename))
                                        {
                                            IsFirstRun = false;
                                            Load();
                                        }
                                        else
                                        {
                                            // No settings file yet: the current data is saved once
                                            // this pass ends.
                                            doSave = true;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    storageState = StorageState.NeverUsing;
                                    var stuff = new System.Collections.Generic.List<String>();
                                    stuff.Add("An error occurred loading/saving");
                                    stuff.Add("Loading/saving has been disabled");
                                    stuff.Add(" ");
                                    stuff.Add("Additional Details:");
                                    stuff.AddRange(CyviLixG.SplitChars(ex.Message));
                                    DynamicScreen.SetupScreen(GameState.Title, Color.Yellow, stuff.ToArray());
                                    Game1.State = GameState.Dynamic;
                                }

                                finally
                                {
                                    // The container is disposed after every pass, so each later
                                    // load or save reopens it from ReadyToOpenStorageContainer.
                                    storageContainer.Dispose();
                                    storageContainer = null;
                                    if (doSave)
                                    {
                                        doSave = false;
                                        // The chained save is skipped when the load step failed
                                        // and storage is now disabled.
                                        if (storageState != StorageState.NeverUsing)
                                        {
                                            storageState = StorageState.ReadyToOpenStorageContainer;
                                            storageFunction = StorageFunction.Saving;
                                        }
                                    }
                                    else
                                    {
                                        // A disabled state is kept, but the function is always
                                        // cleared, so Update goes idle.
                                        if (storageState != StorageState.NeverUsing)
                                        {
                                            storageState = StorageState.NotUsing;
                                        }
                                        storageFunction = StorageFunction.Nothing;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                storageState = StorageState.NeverUsing;
                var stuff = new System.Collections.Generic.List<String>();
                stuff.Add("An error occurred loading/saving");
                stuff.Add("Loading/saving has been disabled");
                stuff.Add(" ");
                stuff.Add("Additional Details:");
                stuff.AddRange(CyviLixG.SplitChars(ex.Message));
                DynamicScreen.SetupScreen(GameState.Title, Color.Yellow, stuff.ToArray());
                Game1.State = GameState.Dynamic;
            }
        }

        /// <summary>
        /// NotUsing and NeverUsing both count as finished, so a caller waiting on storage continues
        /// even after storage has been disabled.
        /// </summary>
        public static bool IsFinished()
        {
            if (storageState == StorageState.NotUsing || storageState == StorageState.NeverUsing)
            {
                return true;
            }
            return false;
        }

        static void DeleteExisting()
        {
            if (storageContainer.FileExists(filename))
            {
                storageContainer.DeleteFile(filename);
            }
        }

        static void Save()
        {
            using (var stream = storageContainer.CreateFile(filename))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SaveGameData));
                // Writes Game1.saveGameData as XML into the new file, then calls
                // Game1.SetSaveConfigStuff while the stream is still open.
                serializer.Serialize(stream, Game1.saveGameData);
                Game1.SetSaveConfigStuff();
            }
        }

        static void Load()
        {
            using (var stream = storageContainer.OpenFile(filename, System.IO.FileMode.Open))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SaveGameData));
                var saveGameData = (SaveGameData)serializer.Deserialize(stream);
                // If the error flag was raised during deserializing, it is cleared and its message
                // thrown. Update then disables storage and shows the message, and
                // Game1.saveGameData stays unchanged.
                if (ExceptionHandler.IsException)
                {
                    ExceptionHandler.IsException = false;
                    throw new Exception(ExceptionHandler.ExceptionMessage);
                }

                Game1.saveGameData = saveGameData;
                Game1.SetSaveConfigStuff();
            }
        }

        /// <summary>
        /// A request made while another operation runs, or after storage is disabled, is ignored.
        /// The machine starts at the container step and selects a device only when none is held.
        /// </summary>
        public static void StartSaving()
        {
            if (storageState == StorageState.NotUsing)
            {
                storageState = StorageState.ReadyToOpenStorageContainer;
                storageFunction = StorageFunction.Saving;

            }
        }

        public static void StartLoading()
        {
            if (storageState == StorageState.NotUsing)
            {
                storageState = StorageState.ReadyToOpenStorageContainer;
                storageFunction = StorageFunction.Loading;
            }
        }

        /// <summary>
        /// Exposes the current state and function as raw enum integers.
        /// </summary>
        public static int DebugState()
        {
            return (int)storageState;
        }

        public static int DebugFunction()
        {
            return (int)storageFunction;
        }
    }
}
