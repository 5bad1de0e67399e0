// in the order of GlobalMembersRendererEnums.s_frameBufferConvertNames
public enum FrameBuffer
{
	eFrameInvalid = -1,
	eFrameGBuffer = 0,
	eFrameColour,
	eFrameAux0,
	eFrameAux1,
	eFrameAux2,
	eFrameAux3,
	eFrameLast
}
