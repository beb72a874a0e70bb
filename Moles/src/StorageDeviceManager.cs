using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

/// <summary>
/// What the raiser does after the storage device selector closed without a device.
/// </summary>
public enum StorageDeviceSelectorEventResponse
{
    Prompt,
    Cancel
}

/// <summary>
/// Holds the storage device the save data goes to. Device stays null until the selector hands one
/// back.
/// </summary>
public class StorageDeviceManager : GameComponent
{
    public StorageDevice Device
    {
        get;
        private set;
    }

    /// <summary>
    /// Raised before the selector opens; a handler may clear PromptForDevice to skip it.
    /// </summary>
    public event EventHandler<StorageDevicePromptEventArgs> DevicePrompt;

    /// <summary>
    /// Raised when the selector closed without a device; a response of Prompt opens it again.
    /// </summary>
    public event EventHandler<StorageDeviceEventArgs> DeviceSelectorCanceled;

    public StorageDeviceManager(Game game)
        : base(game)
    {
    }

    public void PromptForDevice()
    {
        StorageDevicePromptEventArgs args = new StorageDevicePromptEventArgs();
        args.PromptForDevice = true;
        if (DevicePrompt != null)
            DevicePrompt(this, args);

        if (args.PromptForDevice)
            Guide.BeginShowStorageDeviceSelector(OnDeviceSelected, null);
    }

    void OnDeviceSelected(IAsyncResult result)
    {
        Device = Guide.EndShowStorageDeviceSelector(result);
        if (Device == null && DeviceSelectorCanceled != null)
        {
            StorageDeviceEventArgs args = new StorageDeviceEventArgs();
            args.EventResponse = StorageDeviceSelectorEventResponse.Cancel;
            DeviceSelectorCanceled(this, args);
            if (args.EventResponse == StorageDeviceSelectorEventResponse.Prompt)
                PromptForDevice();
        }
    }
}
