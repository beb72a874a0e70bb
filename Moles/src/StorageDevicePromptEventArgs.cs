/*
 * Event data carrying a single settable PromptForDevice flag.
 */
using System;

public class StorageDevicePromptEventArgs : EventArgs
{
	public bool PromptForDevice
	{
		get;
		set;
	}
}
