/*
 * Declares the managed contract for driving lighting devices through LightFX-style calls. It pairs
 * a sequentially laid out color struct for marshalling, a bitmask of 27 light positions arranged
 * as a 3x3x3 grid (front, middle or rear, by lower, middle or upper, by left, center or right) and
 * a result code with an interface whose methods mirror the library's functions. Every interface
 * method returns an LFX_Result. Queried values come back through out or ref parameters, and
 * descriptions are written into a caller-supplied StringBuilder whose size is passed as a separate
 * argument.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace AlienFXManagedWrapper
{
	#region LFX Definitions

	/// <summary>
	/// Sequential layout keeps the four byte fields in declared order, red, green, blue,
	/// brightness, so the struct can be passed by ref to native code; each channel ranges 0 to 255.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LFX_ColorStruct
	{
		public byte red;
		public byte green;
		public byte blue;
		public byte brightness;
	};
	
	/// <summary>
	/// Each position is one distinct bit, so positions can be OR-ed into one mask; the bit index is
	/// 9*depth + 3*height + column, with front, middle, rear as 0 to 2, lower to upper as 0 to 2
	/// and left to right as 0 to 2. Example: Middle_Upper_Right is 9 + 6 + 2 = 17, giving 0x020000.
	/// </summary>
	public enum LFX_Position : uint
	{
		LFX_Front_Lower_Left = 0x000001,
		LFX_Front_Lower_Center = 0x000002,
		LFX_Front_Lower_Right = 0x00000004,
		
		LFX_Front_Middle_Left = 0x000008,
		LFX_Front_Middle_Center = 0x000010,
		LFX_Front_Middle_Right = 0x000020,
		
		LFX_Front_Upper_Left = 0x000040,
		LFX_Front_Upper_Center = 0x000080,
		LFX_Front_Upper_Right = 0x000100,
		
		LFX_Middle_Lower_Left = 0x000200,
		LFX_Middle_Lower_Center = 0x000400,
		LFX_Middle_Lower_Right = 0x000800,
		
		LFX_Middle_Middle_Left = 0x001000,
		LFX_Middle_Middle_Center = 0x002000,
		LFX_Middle_Middle_Right = 0x004000,
		
		LFX_Middle_Upper_Left = 0x008000,
		LFX_Middle_Upper_Center = 0x010000,
		LFX_Middle_Upper_Right = 0x020000,
		
		LFX_Rear_Lower_Left = 0x040000,
		LFX_Rear_Lower_Center = 0x080000,
		LFX_Rear_Lower_Right = 0x100000,
		
		LFX_Rear_Middle_Left = 0x200000,
		LFX_Rear_Middle_Center = 0x400000,
		LFX_Rear_Middle_Right = 0x800000,
		
		LFX_Rear_Upper_Left = 0x1000000,
		LFX_Rear_Upper_Center = 0x2000000,
		LFX_Rear_Upper_Right = 0x4000000,

		/// <summary>
		/// The 27 low bits set, which is every single position above; each composite group below
		/// combines 9 of them.
		/// </summary>
		LFX_All = 0x7FFFFFF, //All
		/// <summary>
		/// Groups are built from the single-bit members, so they stay consistent with them; the
		/// right column takes every third bit from bit 2 through bit 26, which is 0x4924924.
		/// </summary>
		LFX_All_Right = LFX_Front_Lower_Right | LFX_Front_Middle_Right | LFX_Front_Upper_Right 
			| LFX_Middle_Lower_Right | LFX_Middle_Middle_Right | LFX_Middle_Upper_Right
			| LFX_Rear_Lower_Right | LFX_Rear_Middle_Right | LFX_Rear_Upper_Right,
		LFX_All_Left = LFX_Front_Lower_Left | LFX_Front_Middle_Left | LFX_Front_Upper_Left 
			| LFX_Middle_Lower_Left | LFX_Middle_Middle_Left | LFX_Middle_Upper_Left
			| LFX_Rear_Lower_Left | LFX_Rear_Middle_Left | LFX_Rear_Upper_Left,
		LFX_All_Upper = LFX_Front_Upper_Left | LFX_Front_Upper_Center | LFX_Front_Upper_Right 
			| LFX_Middle_Upper_Left | LFX_Middle_Upper_Center | LFX_Middle_Upper_Right
			| LFX_Rear_Upper_Left | LFX_Rear_Upper_Center | LFX_Rear_Upper_Right,
		LFX_All_Lower = LFX_Front_Lower_Left | LFX_Front_Lower_Center | LFX_Front_Lower_Right
			| LFX_Middle_Lower_Left | LFX_Middle_Lower_Center | LFX_Middle_Lower_Right
			| LFX_Rear_Lower_Left | LFX_Rear_Lower_Center | LFX_Rear_Lower_Right,
		LFX_All_Front = LFX_Front_Lower_Left | LFX_Front_Lower_Center | LFX_Front_Lower_Right
			| LFX_Front_Middle_Left | LFX_Front_Middle_Center | LFX_Front_Middle_Right
			| LFX_Front_Upper_Left | LFX_Front_Upper_Center | LFX_Front_Upper_Right,
		LFX_All_Rear = LFX_Rear_Lower_Left | LFX_Rear_Lower_Center  | LFX_Rear_Lower_Right
			| LFX_Rear_Middle_Left | LFX_Rear_Middle_Center | LFX_Rear_Middle_Right
			| LFX_Rear_Upper_Left | LFX_Rear_Upper_Center | LFX_Rear_Upper_Right
	};
	
	/// <summary>
	/// LFX_Success is 0 and the remaining codes count up from 1, so any nonzero value is some kind
	/// of failure.
	/// </summary>
	public enum LFX_Result
	{
		LFX_Success = 0,
		LFX_Failure,
		LFX_Error_NoInit,
		LFX_Error_NoDevs,
		LFX_Error_NoLights,
		LFX_Error_BuffSize
	};

	#endregion
	
	/// <summary>
	/// Each member mirrors one library function and reports its outcome as an LFX_Result.
	/// </summary>
	public interface ILightFXController
	{
		#region LightFX Interface Mimic
	
		#region Main Library Functions
		LFX_Result LFX_Initialize();
		LFX_Result LFX_Release();
		LFX_Result LFX_Reset();
		LFX_Result LFX_Update();
		/// <summary>
		/// locationMask may combine several LFX_Position bits, for example LFX_All_Left; the color
		/// is passed as a single uint.
		/// </summary>
		LFX_Result LFX_Light(LFX_Position locationMask, uint lightCol);
		LFX_Result LFX_UpdateDefault();
		#endregion
	
		#region Device Functions
		LFX_Result LFX_GetNumDevices(out uint numDevices);
		/// <summary>
		/// devDescSize states the size of the devDesc buffer that the callee fills.
		/// </summary>
		LFX_Result LFX_GetDeviceDescription(uint devIndex, System.Text.StringBuilder devDesc, int devDescSize, out LFX_DeviceType devType);
		#endregion
	
		#region Light Functions
		LFX_Result LFX_GetNumLights(uint devIndex, out uint numLights);
		
		/// <summary>
		/// The size argument is named devDescSize here too, following the same buffer-size
		/// convention as device descriptions.
		/// </summary>
		LFX_Result LFX_GetLightDescription(uint devIndex, uint lightIndex,
			System.Text.StringBuilder lightDesc, int devDescSize);
		LFX_Result LFX_GetLightLocation(uint devIndex, uint lightIndex,
			out LFX_Position lightLoc);
		/// <summary>
		/// The color struct is passed by ref, so the callee writes into the caller's struct;
		/// LFX_SetLightColor also takes it by ref.
		/// </summary>
		LFX_Result LFX_GetLightColor(uint devIndex, uint lightIndex,
			ref LFX_ColorStruct lightCol);
		LFX_Result LFX_SetLightColor(uint devIndex, uint lightIndex,
			ref LFX_ColorStruct lightCol);
		#endregion


		#endregion
	}
}
