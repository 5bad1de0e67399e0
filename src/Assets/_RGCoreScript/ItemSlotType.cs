/// <summary>
/// Which item slots are allowed: all of them, or only green, blue or orange.
/// </summary>
public enum ItemSlotType
{
	eItemSlotAll = 0,
	eItemSlotGreenOnly,
	eItemSlotBlueOnly,
	eItemSlotOrangeOnly,
}
