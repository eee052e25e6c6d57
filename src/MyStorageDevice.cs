/*
 * Keeps a storage device available by polling once per call. When no device is held, or the held
 * one has disconnected, it opens the Guide's asynchronous device selector and collects the result
 * on a later call. Update must be called repeatedly. The two flags keep only one selector request
 * open at a time and keep retrying until a device is returned.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace ZenleMex
{
    static class MyStorageDevice
    {
        public static StorageDevice Device = null;
        static bool StartRequestStorageDevice = false;
        static bool NowRequestingStorageDevice = false;

        private static IAsyncResult StorageDeviceSelectorResult;

        public static void Update()
        {
            if (Device == null)
            {
                StartRequestStorageDevice = true;
            }

            if (Device != null && !Device.IsConnected && !Guide.IsVisible)
            {
                Guide.BeginShowMessageBox(Texts.DeviceRemovedMessageBox_Title, Texts.DeviceRemovedMessageBox_Text, new[] { Texts.OKMessageBox_Button }, 0, MessageBoxIcon.Error, null, null);
                Device = null;
                StartRequestStorageDevice = true;
            }

            if (StartRequestStorageDevice && !NowRequestingStorageDevice && !Guide.IsVisible)
            {
                NowRequestingStorageDevice = true;
                // Asks for a device with room for 51200 bytes in one directory; completion is
                // polled below instead of using a callback.
                StorageDeviceSelectorResult = Guide.BeginShowStorageDeviceSelector(51200, 1, null, null);
            }

            if (NowRequestingStorageDevice && StorageDeviceSelectorResult.IsCompleted)
            {
                Device = Guide.EndShowStorageDeviceSelector(StorageDeviceSelectorResult);
                NowRequestingStorageDevice = false;

                // A null result leaves the request flag set, so the selector reopens on a later
                // call once the message box is gone.
                if (Device == null)
                {
                    Guide.BeginShowMessageBox(Texts.DeviceMessageBox_Title, Texts.DeviceMessageBox_Text, new[] { Texts.OKMessageBox_Button }, 0, MessageBoxIcon.Error, null, null);
                    return;
                }

                StartRequestStorageDevice = false;
            }
        }
    }
}
