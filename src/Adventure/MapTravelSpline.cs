/*
 * Animates travel along a spline between two map locations and places effect markers along it,
 * sampling the path through getCatmullrom. setupSpline builds the control points from database
 * rows, or falls back to setupDefaultSpline for a straight line, and both paths finish in
 * setupRenderableInstances, which precomputes up to 44 oriented marker transforms. parametricMove
 * sets a target in normalised 0–1 progress, gameUpdate advances m_currentT linearly each frame and
 * triggers each marker once progress passes its share of the path, and getParametricLocation turns
 * m_currentT back into a map point. setDisplay(false) stops every live marker effect.
 */
using System;
using UnityEngine;

public class MapTravelSpline
{
	/// <summary>
	/// Caps both the size of the marker arrays and the number of samples setupRenderableInstances
	/// takes along the spline.
	/// </summary>
	const int kMaxControlPoints = 44;

	private RenderableLayer m_layer;

	private Spline m_spline;
	/// <summary>
	/// Number of transforms filled by the last setupRenderableInstances call; gameUpdate only looks
	/// at slots below this count.
	/// </summary>
	private int m_numUsedEffects;
	private int m_numEffectsDisplaying;
	private bool m_display;

	private int m_controlPoints;
	/// <summary>
	/// Progress along the whole spline from 0 to 1; getParametricLocation multiplies it by
	/// getMaxTCatmullrom to get a spline parameter.
	/// </summary>
	private float m_currentT;
	private float m_startingT;
	private float m_targetT;

	/// <summary>
	/// Animation clock: gameUpdate blends from m_startingT to m_targetT over m_timeEnd seconds.
	/// </summary>
	private float m_timeElapsed;
	private float m_timeEnd;

	private EffectInstance[] m_effectInstances = new EffectInstance[kMaxControlPoints];
	private Matrix4x4[] m_effectTransforms = new Matrix4x4[kMaxControlPoints];
	private RenderableInstance[] m_instances = new RenderableInstance[kMaxControlPoints];
	private Vector2 m_startLocation = (new Vector2());
	private Vector2 m_endLocation = (new Vector2());

	public MapTravelSpline()
	{
		this.m_currentT = 0.0F;
		this.m_startingT = 0.0F;
		this.m_targetT = 0.0F;
		this.m_timeElapsed = 0.0F;
		this.m_timeEnd = 0.0F;
		this.m_display = false;
		this.m_spline = null;
		this.m_numUsedEffects = 0;
		this.m_numEffectsDisplaying = 0;

		for(var i = 0; i < kMaxControlPoints; i++)
		{
			this.m_effectInstances[i] = null;
			this.m_effectTransforms[i] = Matrix4x4.identity;
		}
	}

	public virtual void Dispose()
	{
		for(var i = 0; i < kMaxControlPoints; i++)
		{
			if(this.m_effectInstances[i] != null)
			{
				EffectManager.it().stopEffect(ref this.m_effectInstances[i]);
			}
		}
	}

	public void gameUpdate(float timeDelta)
	{
		if(this.m_display)
		{
			for(var i = 0; i < this.m_numUsedEffects; i++)
			{
				// Marker i appears once progress reaches i/m_numUsedEffects, so with 12 markers,
				// marker 3 triggers at 0.25. Only empty slots are filled, so a marker is triggered
				// once while its slot stays set.
				if(this.m_currentT >= ((float) i / (float) this.m_numUsedEffects) && this.m_effectInstances[i] == null)
				{
					this.m_effectInstances[i] = EffectManager.it().triggerEffect("spline_point_static", this.m_effectTransforms[i]);
				}
			}
		}

		// A zero duration, the parametricMove default, lands here on the next update and snaps
		// straight to the target.
		if(this.m_timeElapsed >= this.m_timeEnd)
		{
			this.m_currentT = this.m_targetT;
			return;
		}

		this.m_timeElapsed += timeDelta;

		// Linear blend: with a start of 0.2, a target of 1.0 and a duration of 2 s, after 1 s t is
		// 0.5 and m_currentT is 0.2 + 0.8 × 0.5 = 0.6.
		var t = this.m_timeElapsed / this.m_timeEnd;

		var dist = this.m_targetT - this.m_startingT;
		this.m_currentT = this.m_startingT + dist * t;
	}

	public void setupSpline(int startLocationID, int endLocationID)
	{
		// The link row supplies up to ten spline_point_N strings and the fallback distance, and
		// the two MapLocation rows supply the endpoint coordinates; each query reads row 0 only.
		var getLinkDataResult = new SQLResult((Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM linkLocationNetwork WHERE start_location_id=%i AND end_location_id=%i", startLocationID, endLocationID))));
		var getLocationResult = new SQLResult((Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM MapLocation WHERE id=%i", startLocationID))));
		var getEndLocResult = new SQLResult((Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM MapLocation WHERE id=%i", endLocationID))));

		//Add starting location at the beginning
		var controlPointCount = 0;
		// Sized for the most the code can add: two start entries, ten link points and two end
		// entries make 14.
		var cps = new Vector2[14];
		cps[controlPointCount++] = new Vector2(getLocationResult.floatForColumn(0, "x"), getLocationResult.floatForColumn(0, "y"));

		//Add two copies of the first location to appease the algorithm
		cps[controlPointCount++] = cps[0];

		//Fetch as many control points for the spline as we can.
		for(var i = 1; i <= 10; i++)
		{
			var cp = getLinkDataResult.stringForColumn(0, NSString.stringWithFormat("spline_point_%i", i));
			// Points are read in order, and the first empty or malformed entry ends the list, so
			// columns after a gap are ignored.
			if(cp.Equals(string.Empty))
			{
				break;
			}

			//Push point through the point string parser
			var cpCoord = ExtensionMethods.Extensions.componentsSeparatedByString(cp, ",");
			// Each point must be exactly two comma-separated numbers; for example "120.5,48"
			// yields (120.5, 48).
			if((cpCoord.count()) != 2)
			{
				break;
			}

			cps[controlPointCount++] = new Vector2(ExtensionMethods.Extensions.floatValue(cpCoord.objectAtIndex(0)), ExtensionMethods.Extensions.floatValue(cpCoord.objectAtIndex(1)));
		}

		cps[controlPointCount++] = new Vector2(getEndLocResult.floatForColumn(0, "x"), getEndLocResult.floatForColumn(0, "y"));
		//Add two copies of the last location to appease the algorithm
		cps[controlPointCount++] = new Vector2(getEndLocResult.floatForColumn(0, "x"), getEndLocResult.floatForColumn(0, "y"));

		if(this.m_spline != null)
		{
			this.m_spline.Dispose();
		}

		this.m_spline = new Spline();
		for(var i = 0; i < controlPointCount; i++)
		{
			this.m_spline.addControlPoint(cps[i]);
		}

		// If the parameter range is this short, the path is rebuilt as a straight line, using the
		// link's distance column as the number of inner points.
		if(this.m_spline.getMaxTCatmullrom() < 2)
		{
			this.setupDefaultSpline(cps[0], cps[controlPointCount - 1], getLinkDataResult.intForColumn(0, "distance"));
			return;
		}

		this.setupRenderableInstances();
	}

	public void parametricMove(float t, float seconds = 0.0F)
	{
		// Starting from the current progress lets a call made mid-animation continue smoothly
		// toward the new target.
		this.m_startingT = this.m_currentT;
		this.m_targetT = t;
		this.m_timeElapsed = 0.0F;
		this.m_timeEnd = seconds;
	}

	public void setToParametricStart()
	{
		this.m_startingT = 0.0F;
		this.m_currentT = 0.0F;
		this.m_targetT = 0.0F;
		this.m_timeElapsed = 0.0F;
		this.m_timeEnd = 0.0F;
		this.m_numEffectsDisplaying = 0;
	}

	public void setToParametricEnd()
	{
		this.m_startingT = 1.0F;
		this.m_currentT = 1.0F;
		this.m_targetT = 1.0F;
		this.m_timeElapsed = 0.0F;
		this.m_timeEnd = 0.0F;
		this.m_numEffectsDisplaying = this.m_numUsedEffects;
	}

	public void setDisplay(bool display)
	{
		this.m_display = display;
		// Hiding stops every live marker; once display is turned back on, gameUpdate triggers
		// markers again for slots it finds empty.
		if(!this.m_display)
		{
			for(var i = 0; i < kMaxControlPoints; i++)
			{
				if(this.m_effectInstances[i] != null)
				{
					EffectManager.it().stopEffect(ref this.m_effectInstances[i]);
				}
			}
		}
	}

	public bool isAnimating()
	{
		// Returns false once elapsed time reaches the duration, and for any zero-length move.
		return this.m_timeElapsed < this.m_timeEnd;
	}

	public Vector2 getParametricLocation()
	{
		if(this.m_spline == null)
		{
			return this.m_startLocation;
		}

		var ret = default(Vector2);
		// For example, an m_currentT of 0.5 with a maximum parameter of 6 samples the spline at 6
		// × 0.5 = 3.
		this.m_spline.getCatmullrom(this.m_currentT * this.m_spline.getMaxTCatmullrom(), out ret);
		return ret;
	}

	private void setupDefaultSpline(Vector2 startLocation, Vector2 endLocation, int controlPoints)
	{
		if(this.m_spline != null)
		{
			this.m_spline.Dispose();
		}

		this.m_spline = new Spline();

		var controlPointCount = 0;
		// Two start copies, the inner points and two end copies make 4 + controlPoints entries.
		var cps = new Vector2[4 + controlPoints];

		//Add starting location at the beginning
		cps[controlPointCount++] = startLocation;

		//Add two copies of the first location to appease the algorithm
		cps[controlPointCount++] = startLocation;

		//find the difference between start and ending positions
		var diff = new Vector2(endLocation.x - startLocation.x, endLocation.y - startLocation.y);

		//create controlPoints extra points evenly distributed between the start and end points
		for(var i = 1; i <= controlPoints; i++)
		{
			// Even spacing: a start of (0,0), an end of (10,0) and 4 control points give inner
			// points at x = 2, 4, 6 and 8.
			var p = new Vector2(startLocation.x + ((diff.x * i) / (controlPoints + 1)), startLocation.y + ((diff.y * i) / (controlPoints + 1)));
			cps[controlPointCount++] = p;
		}

		//Add two copies of the last location to appease the algorithm
		cps[controlPointCount++] = endLocation;
		cps[controlPointCount++] = endLocation;

		for(var i = 0; i < controlPointCount; i++)
		{
			this.m_spline.addControlPoint(cps[i]);
		}

		this.setupRenderableInstances();
	}

	private void setupRenderableInstances()
	{
		if(this.m_spline == null)
		{
			return;
		}

		//Create instances for each point in the spline
		var i = 0;
		// Samples every quarter step of the parameter: a maximum of 3 gives t = 0, 0.25 … 2.75,
		// which is 12 transforms, and never more than 44.
		for(var t = 0.0F; t < this.m_spline.getMaxTCatmullrom() && i < kMaxControlPoints; t += 0.25F)
		{
			var instPos = new Vector2();
			this.m_spline.getCatmullrom(t, out instPos);

			var m = MathsUtils.Matrix4x4MakeTranslation(instPos.x, instPos.y, 0);
			// The first sample has no earlier point, so its heading looks ahead to t 0.125 rather
			// than behind.
			if(t == 0)
			{
				var p2 = new Vector2();
				this.m_spline.getCatmullrom(0.125F, out p2);

				var dirVec = VectorMathHelpers.Vector2Normalize(VectorMathHelpers.Vector2Subtract(p2, instPos));
				// Column 0 is the unit heading in the map plane, and column 1 is its cross product
				// with the z axis, a perpendicular in that plane, so each marker turns to follow
				// the path.
				m.SetColumn(0, new Vector4(dirVec.x, dirVec.y, 0.0F, 0.0F));
				m.SetColumn(1, VectorMathHelpers.Vector4CrossProduct(m.GetColumn(0), new Vector4(0.0F, 0.0F, 1.0F, 0.0F)));
			}
			else
			{
				var p2 = new Vector2();
				this.m_spline.getCatmullrom(t - 0.125F, out p2);

				var dirVec = VectorMathHelpers.Vector2Normalize(VectorMathHelpers.Vector2Subtract(instPos, p2));
				m.SetColumn(0, new Vector4(dirVec.x, dirVec.y, 0.0F, 0.0F));
				m.SetColumn(1, VectorMathHelpers.Vector4CrossProduct(m.GetColumn(0), new Vector4(0.0F, 0.0F, 1.0F, 0.0F)));
			}

			this.m_effectTransforms[i] = m;
			i++;
		}

		// Resets the display count so markers are reintroduced from the start of the new path.
		this.m_numUsedEffects = i;
		this.m_numEffectsDisplaying = 0;
	}
}
