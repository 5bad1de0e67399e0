/*
 * Places decorative effects described by a list of dictionaries and keeps their instances so they
 * can all be stopped together. Each triggerAllEffects call stops and replaces the previous set.
 */
using UnityEngine;

public class MapScreenEffects {
	public MapScreenEffects() {
	}

	public virtual void Dispose() {
		clearEffects();
	}
	
	public void clearEffects() {
		stopAllEffects();
		m_effectList.clear();
	}
	
	public void triggerAllEffects(NSMutableArray effectSetupArray) {
		clearEffects();
		foreach(NSMutableDictionary doodadTree in effectSetupArray){
			
			// Built as scale, then rotation about z, then translation, with each later matrix
			// multiplied on the left of the result.
			Matrix4x4 transform = VectorMathHelpers.Matrix4x4MakeScale(doodadTree.objectForKey("scale_x").floatValue(), doodadTree.objectForKey("scale_y").floatValue(), 1);
			transform = VectorMathHelpers.Matrix4x4Multiply(VectorMathHelpers.Matrix4x4MakeRotation(doodadTree.objectForKey("rotation").floatValue(), 0, 0, 1), transform);
			transform = VectorMathHelpers.Matrix4x4Multiply(MathsUtils.Matrix4x4MakeTranslation(doodadTree.objectForKey("position_x").floatValue(), doodadTree.objectForKey("position_y").floatValue(), 0), transform);

			string name = (string)doodadTree.objectForKey("effect_name");
			EffectInstance effectInstance = EffectManager.it().triggerEffect(name, transform);
			m_effectList.Add(effectInstance);
		}
	}

	private void stopAllEffects() {
		foreach(EffectInstance effect in m_effectList){
			// A foreach variable cannot be passed by ref in C#, so a local copy is handed to
			// stopEffect.
			EffectInstance preventForeachChange = effect;
			EffectManager.it().stopEffect(ref preventForeachChange);
		}
	}

	EffectInstanceList m_effectList = new EffectInstanceList();
}
