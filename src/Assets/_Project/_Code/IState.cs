/*
 * A state's contract: names, save name, taps, push/pop/suspend/resume, update and draw.
 */
using UnityEngine;

public interface IState
{
	string getNameIState();
	string getSaveName();
	bool respondsToIState(string typeName);
	void Dispose();
	bool onTap(Vector4 worldPos);
	bool destroyOnPop();
	void onPush();
	void onPop();
	void onSuspend();
	void onResume();
	void update(float timeStep);
	void draw();
}
