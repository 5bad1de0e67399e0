// two modes are drawn (RenderableInstance keeps a flag for each); picking shares the second flag and is off by default
public enum RenderingMode
{
	eRenderingModeStandard = 0,
	eRenderingModeGBuffer,
	eRenderingModeLast,

	eRenderingModeSelectablePicking = eRenderingModeGBuffer,
	eRenderingModeDefault = eRenderingModeStandard
}
