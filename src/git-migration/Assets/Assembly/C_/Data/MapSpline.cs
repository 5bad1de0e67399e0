/*
 * Shows a route between two map locations as a trail of static effects, placed one at a time along
 * a Catmull-Rom spline. setupForLocations builds the spline from database rows and falls back to
 * evenly spaced straight-line points when the result is too short; it also sets the blob total.
 * triggerSpline starts the timer, and each gameUpdate adds at most one effect per period until
 * that total is reached. removeSpline stops every placed effect and resets the counters, and the
 * effect instances are kept as pointer values so that stop is possible.
 */
using UnityEngine;
using ExtensionMethods;

public class MapSpline {
	public MapSpline(int index) {
		m_effectInstances = new NSMutableArray();
		m_time = 0;
		m_spline = null;
		
		m_display = false;
		m_index = index;
		
		m_tick = 0;
	}

	public virtual void Dispose() {
		m_effectInstances.release();
	}
	
	/// <summary>
	/// The spline parameter advances 0.25 per blob, which makes four blobs per unit of t. For
	/// example, a maximum t of 3 gives 12 blobs, the last at t = 2.75.
	/// </summary>
	public void gameUpdate(float timeStep) {
		if(!m_display){
			return;
		}
		
		//Apply a max display:
		if(m_totalBlobs <= m_blobCount){
			return;
		}
		
		bool display = false;
		
		// triggerSpline sets m_tick to the period, so the first blob waits one full period. With a
		// period of 0, a blob is placed on every update.
		m_tick -= timeStep;
		if(m_tick <= 0){
			m_tick = m_time;
			display = true;
		}
		
		if(display){
			Vector2 splinePoint = new Vector2();
			m_spline.getCatmullrom(((float)0.25)*m_blobCount, out splinePoint);
			Matrix4x4 transform = MathsUtils.Matrix4x4MakeTranslation(splinePoint.x, splinePoint.y, 0);
			
			// The first blob faces toward the point at t = 0.125 ahead of it; later blobs face
			// away from the point 0.125 behind. Column 0 becomes that unit direction and column 1
			// its cross product with the z axis, orienting the effect along the path.
			if(m_blobCount == 0){
				Vector2 nextSpline = new Vector2();
				m_spline.getCatmullrom((float)0.25/2, out nextSpline);
				Vector2 diff = VectorMathHelpers.Vector2Normalize(VectorMathHelpers.Vector2Subtract(nextSpline, splinePoint));
				transform.SetColumn(0, new Vector4(diff.x, diff.y, 0, 0));
				transform.SetColumn(1, VectorMathHelpers.Vector4CrossProduct(transform.GetColumn(0), new Vector4(0, 0, 1, 0)));
			}else{
				Vector2 nextSpline = new Vector2();
				m_spline.getCatmullrom(((float)0.25)*(m_blobCount -0.5f), out nextSpline);
				Vector2 diff = VectorMathHelpers.Vector2Normalize(VectorMathHelpers.Vector2Subtract(splinePoint, nextSpline));
				transform.SetColumn(0, new Vector4(diff.x, diff.y, 0, 0));
				transform.SetColumn(1, VectorMathHelpers.Vector4CrossProduct(transform.GetColumn(0), new Vector4(0, 0, 1, 0)));
			}
			EffectInstance effect = EffectManager.it().triggerEffect("spline_point_static", transform);
			m_effectInstances.addObject(NSValue.valueWithPointer(effect));
			
			m_blobCount++;
		}
	}
	
	public void setupForLocations(int startLocationID, int endLocationID) {
		//Clear the old spline if there is one
		removeSpline();
		
		//Setup the new spline
		SQLResult temp = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM linkLocationNetwork WHERE start_location_id=%i AND end_location_id=%i", startLocationID, endLocationID)));
		SQLResult tempStart = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM MapLocation WHERE id=%i", startLocationID)));
		SQLResult tempEnd = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM MapLocation WHERE id=%i", endLocationID)));
		
		int splineCount = 0;
		// Fourteen slots cover the two start entries, up to ten stored points and the two end
		// entries.
		Vector2[] splinePoints = new Vector2[14];
		
		splinePoints[splineCount++] = new Vector2(tempStart.floatForColumn(0, "x"), tempStart.floatForColumn(0, "y"));
		//Double first value, for some reason catmull rom needs 4 points
		splinePoints[splineCount++] = splinePoints[0];
		
		// Reads spline_point_1 to spline_point_10 from the first link row. It stops at the first
		// value that is empty or does not split into exactly two comma-separated numbers.
		for(int i = 1; i <= 10; i++){
			string point = temp.stringForColumn(0, NSString.stringWithFormat("spline_point_%i", i));
			if(point.Equals(string.Empty)){
				break;
			}
			
			NSArray pointPair = point.componentsSeparatedByString(",");
			if(pointPair.count() != 2){
				break;
			}
			
			splinePoints[splineCount++] = new Vector2(pointPair.objectAtIndex(0).floatValue(), pointPair.objectAtIndex(1).floatValue());
		}
		
		splinePoints[splineCount++] = new Vector2(tempEnd.floatForColumn(0, "x"), tempEnd.floatForColumn(0, "y"));
		//Double last value, for some reason catmull rom needs 4 points
		splinePoints[splineCount++] = new Vector2(tempEnd.floatForColumn(0, "x"), tempEnd.floatForColumn(0, "y"));
		
		//If there is a real spline delete it
		if(m_spline != null){
			m_spline.Dispose();
		}
		m_spline = new Spline();
		
		for(int i = 0; i < splineCount; i++){
			m_spline.addControlPoint(splinePoints[i]);
		}
		
		//Check if we need to autospline.
		if(m_spline.getMaxTCatmullrom() < 2){
			if(m_spline != null){
				m_spline.Dispose();
			}
			m_spline = new Spline();
			
			Vector2 start = splinePoints[0];
			Vector2 end = splinePoints[splineCount - 1]; //Unsafe, know there are at least 5 items
			int distance = temp.intForColumn(0, "distance");
			
			int splineCountNew = 0;
			Vector2[] splinePointsNew = new Vector2[4 + distance];
			
			//Add an extra control point to the start:
			//This will be duplicated to the end. Therefore the spline will be forced to the end 
			splinePointsNew[splineCountNew++] = start;
			splinePointsNew[splineCountNew++] = start;
			
			Vector2 startToEnd = new Vector2(end.x - start.x, end.y - start.y);
			
			for(int i = 1; i <= distance; i++){
				// Dividing by distance + 1 keeps every interior point strictly between the two
				// endpoints.
				Vector2 point = new Vector2(start.x + (startToEnd.x*i)/(distance+1), start.y + (startToEnd.y*i)/(distance+1));
				splinePointsNew[splineCountNew++] = point;
			}
			
			//Add item at the end:
			splinePointsNew[splineCountNew++] = end;
			splinePointsNew[splineCountNew++] = end;
			
			for(int i = 0; i < splineCountNew; i++){
				m_spline.addControlPoint(splinePointsNew[i]);
			}
		}
		
		// The blob total is four per unit of the final spline's maximum t, matching the 0.25 step
		// in gameUpdate.
		m_totalBlobs = m_spline.getMaxTCatmullrom() * 4;
	}

	public void triggerSpline(float time) {
		m_time = time;
		m_tick = time;
		
		m_display = true;
		m_blobCount = 0;
	}
	
	public void removeSpline() {
		// The spline itself is kept; setupForLocations disposes it before building a new one.
		m_time = 0;
		
		m_display = false;
		m_blobCount = 0;
		m_totalBlobs = 0;
		foreach(NSValue point in m_effectInstances){
			EffectInstance effect = (EffectInstance)point.pointerValue();
			EffectManager.it().stopEffect(ref effect);
		}
		
		m_effectInstances.removeAllObjects();
	}

	NSMutableArray m_effectInstances;
	Spline m_spline;
	float m_tick;
	float m_time;
	bool m_display;
	int m_blobCount;
	int m_totalBlobs;
	int m_index;
}
