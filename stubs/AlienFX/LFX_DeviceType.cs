// Stand-in for the Alienware AlienFX lighting SDK's managed wrapper (AlienFXManagedWrapper): no device.
namespace AlienFXManagedWrapper
{
	// The kinds of lighting device the SDK reports.
	public enum LFX_DeviceType
	{
		LFX_DevType_Unknown = 0x00,
		LFX_DevType_Notebook = 0x01,
		LFX_DevType_Desktop = 0x02,
		LFX_DevType_Server = 0x03,
		LFX_DevType_Display = 0x04,
		LFX_DevType_Mouse = 0x05,
		LFX_DevType_Keyboard = 0x06,
		LFX_DevType_Gamepad = 0x07,
		LFX_DevType_Speaker = 0x08,
		LFX_DevType_Other = 0xFF,
	}
}
