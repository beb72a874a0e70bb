/*
 * Event data holding one settable StorageDeviceSelectorEventResponse value.
 */
using System;

public class StorageDeviceEventArgs : EventArgs
{
    public StorageDeviceSelectorEventResponse EventResponse
    {
        get;
        set;
    }
}
