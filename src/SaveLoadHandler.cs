/*
 * Loads and saves a List<DataType> as XML in a storage container on a device the user picks. The
 * device and any pending request live in static fields, so every handler for the same DataType
 * shares them. When no connected device is known, LoadData, SaveData and LoadSaveData only open
 * the device selector. The work runs later, when Update sees the selector finish, so Update must
 * be called each frame until the request clears. LoadSaveData reads the file into InData, calls
 * HighScore.UpdateHighScore and then writes Data back to the same file.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using System.IO;


namespace ZennoNor
{
    public class SaveLoadHandler<DataType>
    {
        /// <summary>
        /// Static per closed generic type: it is shared by all handlers of one DataType and kept
        /// after the first successful selection.
        /// </summary>
        private static StorageDevice DiskDevice = null;
        private static IAsyncResult result;
        /// <summary>
        /// The single pending operation. While it is anything but no_request, GetDevice ignores
        /// further requests.
        /// </summary>
        public static IOreq IORequest = IOreq.no_request;
        public List<DataType> InData;
        public List<DataType> Data;
        private string FileName;
        private static string TitleName;

        public bool LoadPerformed;

        public SaveLoadHandler(string Titlename, string Filename)
        {
            InData = new List<DataType>();
            Data = new List<DataType>();
            // TitleName is static, so each new handler for this DataType replaces the container
            // name that all of them use.
            SaveLoadHandler<DataType>.TitleName = Titlename;
            FileName = Filename;

            LoadPerformed = false;
        }

        public void Update()
        {
            if (IORequest != IOreq.no_request)
            {
                // Polls the selector started by GetDevice, which sets result together with
                // IORequest.
                if (result.IsCompleted)
                {
                    DiskDevice = Guide.EndShowStorageDeviceSelector(result);
                    // If the selector returns no device or the device is disconnected, the request
                    // is dropped and the caller has to ask again.
                    if (DiskDevice != null && DiskDevice.IsConnected)
                    {
                        switch (IORequest)
                        {
                            case IOreq.load_request: DoLoadData(); break;
                            case IOreq.save_request: DoSaveData(); break;
                            case IOreq.load_save_request: DoLoadSaveData(); break;
                        }
                    }
                    IORequest = IOreq.no_request;
                }
            }
        }

        private void GetDevice(IOreq request)
        {
            // A request made while the guide is showing or while another request is pending is
            // discarded, not queued.
            if (!Guide.IsVisible && IORequest == IOreq.no_request)
            {
                IORequest = request;
                result = Guide.BeginShowStorageDeviceSelector(null, null);
            }
        }

        public void LoadData()
        {
            // A device chosen earlier is used directly. The selector opens again only when no
            // device is known or the known one is disconnected.
            if (DiskDevice == null)
            {
                GetDevice(IOreq.load_request);
            }
            else
            {
                if (DiskDevice.IsConnected)
                {
                    DoLoadData();
                }
                else
                {
                    GetDevice(IOreq.load_request);
                }
            }
        }

        private void DoLoadData()
        {
            // All failures are swallowed and LoadPerformed stays false; the using declarations close
            // the file and the container either way.
            try
            {
                // open a storage container
                using StorageContainer Container = DiskDevice.OpenContainer(TitleName);

                // get the path of our game save directory
                string SaveFilename = Path.Combine(Container.Path, FileName);

                // check to see whether our save exists
                if (File.Exists(SaveFilename))
                {
                    // open the file
                    using FileStream file = File.Open(SaveFilename, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(List<DataType>));
                    // Replaces Data with a new list. If the file does not exist, Data keeps its
                    // previous contents and LoadPerformed still becomes true.
                    Data = (List<DataType>)serializer.Deserialize(file);     // Read the highscore file
                    // close the file
                    file.Close();
                }
                Container.Dispose();

                LoadPerformed = true;

                IORequest = IOreq.no_request;
            }
            catch
            {
            }
        }

        public void SaveData()
        {
            if (DiskDevice == null)
            {
                GetDevice(IOreq.save_request);
            }
            else
            {
                if (DiskDevice.IsConnected)
                {
                    DoSaveData();
                }
                else
                {
                    GetDevice(IOreq.save_request);
                }
            }
        }

        private void DoSaveData()
        {
            try
            {
                // open a storage container
                using StorageContainer Container = DiskDevice.OpenContainer(TitleName);

                // get the path of our game save directory
                string SaveFilename = Path.Combine(Container.Path, FileName);

                // open the file
                using FileStream file = File.Open(SaveFilename, FileMode.Create);

                // The file was opened with FileMode.Create, which truncates any existing file, so
                // the saved list fully replaces the old one.
                XmlSerializer serializer = new XmlSerializer(typeof(List<DataType>));
                serializer.Serialize(file, Data);

                // close the file
                file.Close();
                Container.Dispose();

                IORequest = IOreq.no_request;
            }
            catch
            {
            }
        }

        public void LoadSaveData()
        {
            if (DiskDevice == null)
            {
                GetDevice(IOreq.load_save_request);
            }
            else
            {
                if (DiskDevice.IsConnected)
                {
                    DoLoadSaveData();
                }
                else
                {
                    GetDevice(IOreq.load_save_request);
                }
            }
        }

        private void DoLoadSaveData()
        {
            try
            {
                // open a storage container
                using StorageContainer Container = DiskDevice.OpenContainer(TitleName);

                // get the path of our game save directory
                string SaveFilename = Path.Combine(Container.Path, FileName);

                // Reset first so that a missing file leaves InData empty instead of holding the
                // previous read.
                InData = new List<DataType>();
                if (File.Exists(SaveFilename))
                {
                    using FileStream file = File.Open(SaveFilename, FileMode.Open);
                    XmlSerializer serializer = new XmlSerializer(typeof(List<DataType>));
                    InData = (List<DataType>)serializer.Deserialize(file);     // Read the highscore file
                    file.Close();
                }
                LoadPerformed = true;

                // Runs after InData is filled and before Data is written, so the file receives
                // Data as it stands after this call.
                HighScore.UpdateHighScore();

                #region Save the List<DataType>
                // open the file
                using FileStream fileout = File.Open(SaveFilename, FileMode.Create);
                XmlSerializer serializerout = new XmlSerializer(typeof(List<DataType>));
                // The read has to come before this write, because FileMode.Create empties the
                // file. If reading throws, the catch skips the write and the file is not
                // rewritten.
                serializerout.Serialize(fileout, Data);
                // close the file
                fileout.Close();
                #endregion

                Container.Dispose();

                IORequest = IOreq.no_request;
            }
            catch
            {
            }
        }
    }
}
