public enum RenderingMode
{
	eRenderingModeStandard = 0,
	eRenderingModeGBuffer,
	eRenderingModeSelectablePicking,
	eRenderingModeLast,

	eRenderingModeDefault = eRenderingModeStandard
}
