// Stand-in for the A* Pathfinding plug-in (not rebuilt here): one open-ground graph, every point walkable, paths run straight (a node each world unit) and are computed at once.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class Seeker : MonoBehaviour
{
	// One graph only, so the graph mask picks nothing.
	public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null, int graphMask = -1)
	{
		return StartPath(new ABPath { startPoint = start, endPoint = end }, callback);
	}

	// The path is finished before this returns, and the callback runs straight away.
	public Path StartPath(Path p, OnPathDelegate callback = null)
	{
		p.Calculate();
		if (callback != null)
			callback(p);
		return p;
	}
}

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	void Awake()
	{
		active = this;
	}

	// Open ground: the nearest node is a walkable one right at the point, all on graph 0, area 1.
	public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		return new NNInfo { node = new GraphNode { position = position }, clampedPosition = position };
	}
}

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public class NNConstraint
	{
		public bool constrainWalkability = true;
		public bool walkable = true;
	}

	public class GraphNode
	{
		public uint Area = 1;
		public uint GraphIndex;
		public Vector3 position;
	}

	public struct NNInfo
	{
		public GraphNode node;
		public Vector3 clampedPosition;
	}

	public abstract class Path
	{
		public bool error;
		public string errorLog = "";
		public List<Vector3> vectorPath = new List<Vector3>();

		internal abstract void Calculate();

		// Paths are done when StartPath returns, so there is nothing to wait for.
		public IEnumerator WaitForPath()
		{
			yield break;
		}

		// Paths are not pooled here, so a claim has nothing to hold back.
		public void Claim(object o)
		{
		}
	}

	public class ABPath : Path
	{
		public Vector3 startPoint;
		public Vector3 endPoint;

		// A node each world unit along the straight line, both ends included.
		internal override void Calculate()
		{
			int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(startPoint, endPoint)));
			vectorPath = new List<Vector3>();
			for (int i = 0; i <= steps; i++)
				vectorPath.Add(Vector3.Lerp(startPoint, endPoint, (float)i / steps));
		}
	}

	public class FleePath : ABPath
	{
		// A point to lean the flight toward, blended in by aimStrength (0..1).
		public Vector3 aim;
		public float aimStrength;
		Vector3 avoid;
		int length;

		// length is in path cost units, 100 to a world unit.
		public static FleePath Construct(Vector3 start, Vector3 avoid, int length)
		{
			return new FleePath { startPoint = start, avoid = avoid, length = length };
		}

		// Runs along the ground, straight away from avoid (leaning toward aim), for length / 100 units.
		internal override void Calculate()
		{
			Vector3 away = Vector3.Lerp((startPoint - avoid).normalized, (aim - startPoint).normalized, aimStrength);
			away.y = 0f;
			endPoint = startPoint + away.normalized * (length / 100f);
			base.Calculate();
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	// src only names this namespace in a using directive.
	public static class JsonFxPlaceholder
	{
	}
}
