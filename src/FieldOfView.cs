/*
 * Rebuilds, in every LateUpdate, a fan mesh of what the object can see. Rays are cast across
 * viewAngle around its yaw and are blocked by obstacleMask. Where neighbouring rays straddle an
 * obstacle edge, bisection adds extra points. The ray count is viewAngle times meshResolution, and
 * one of two coroutines can retune it each frame from the distance to obstacles tagged Obstacle or
 * Box. FindAllObstacles measures to box corners and EcoMode measures to object centres. Both set
 * Eco, so only the first of them to run takes effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FieldOfView : MonoBehaviour {
	public float viewRadius;
	[Range(0,360)]
	public float viewAngle;
	Transform t;

	public LayerMask targetMask;
	public LayerMask obstacleMask;
	public float meshResolution;
	public int edgeResolveIterations;
	public float edgeDstThreshold;

	public MeshFilter viewMeshFilter;
	Mesh viewMesh;
	GameObject[] StaticCubes;
	GameObject[] RigidCubes;
	Transform[] ObstaclesB;
	Box[] Obstacles;
	Vector3[] AllBounds;
	public bool StartWihEco = false;
	bool Eco = false;
	[HideInInspector]
	public List<Transform> visibleTargets = new List<Transform>();
	/// <summary>
	/// Gives the four corners of a BoxCollider's bounds at the shared height yPos, so distances to
	/// them are measured in the viewer's plane.
	/// </summary>
	class Box{
		BoxCollider thisBox;
		public Box(BoxCollider c){
			thisBox = c;
		}
		public Vector3[] GetEdges(){
			return new Vector3[]{
				new Vector3(thisBox.bounds.max.x, yPos,thisBox.bounds.max.z),
				new Vector3(thisBox.bounds.max.x, yPos,thisBox.bounds.min.z),
				new Vector3(thisBox.bounds.min.x, yPos,thisBox.bounds.max.z),
				new Vector3(thisBox.bounds.min.x, yPos,thisBox.bounds.min.z),
			};
		}
	}
	/// <summary>
	/// Static and set from this object's height in Start, so every Box in every instance uses the
	/// same value.
	/// </summary>
	static float yPos;
	private float MaxShadowRes = 2f;
	/// <summary>
	/// Runs only when meshResolution is above 0.4 and no coroutine has started yet. Static
	/// obstacles are stored first and boxes after them, so later refreshes can start at
	/// StaticCubes.Length and rewrite only the boxes.
	/// </summary>
	public void FindAllObstacles(){
		if (!Eco && meshResolution > 0.4) {
			StaticCubes = GameObject.FindGameObjectsWithTag ("Obstacle");
			RigidCubes = GameObject.FindGameObjectsWithTag ("Box");
			Obstacles = new Box[RigidCubes.Length + StaticCubes.Length];
			Eco = true;
			int i;
			for (i = 0; i < StaticCubes.Length; i++) {
				Obstacles[i] = new Box(StaticCubes [i].GetComponent<BoxCollider> ());
			}
			for (int n = 0; n < RigidCubes.Length; n++) {
				Obstacles[i] = new Box(RigidCubes [n].GetComponent<BoxCollider> ());
				i++;
			}
			AllBounds = new Vector3[Obstacles.Length*4];
			UpdateDynamicObastacles (0);
			StartCoroutine (FindClosestCorner ());
		}
	}
	/// <summary>
	/// Obstacle j fills slots 4j to 4j+3 of AllBounds. The loop rewrites every obstacle from index
	/// i onward.
	/// </summary>
	void UpdateDynamicObastacles(int i){
		int n = i * 4;
		for (int j = i; j < Obstacles.Length; j++) {
			Vector3[] us = Obstacles [j].GetEdges();
			for (int h = 0; h < us.Length; h ++) {
				AllBounds [n] = us[h];
				n ++;
			}
		}
	}
	/// <summary>
	/// Maps the nearest corner distance d to 4 − d/2, clamped to the range 0.5 to MaxShadowRes. For
	/// example, d = 3 gives 2.5, which is clamped to 2, and d = 6 gives 1. If no corner is within
	/// viewRadius, the result is 0.5. After each frame the box corners are refreshed, since boxes
	/// can move.
	/// </summary>
	IEnumerator FindClosestCorner(){
		while (Eco) {
			float closestD = viewRadius;
			for (int i = 0; i < AllBounds.Length; i++) {
				float td = Vector3.Distance (t.position, AllBounds[i]);
				if (td < closestD) {
					closestD = td;
				}
			}
			if (closestD == viewRadius) {
				meshResolution = 0.5f;
			} else {
				meshResolution = 4 - closestD * .5f;
				if (meshResolution > MaxShadowRes) {
					meshResolution = MaxShadowRes;
				} else if (meshResolution < 0.5f) {
					meshResolution = 0.5f;
				}
			}
			yield return null;
			UpdateDynamicObastacles (StaticCubes.Length);
		}
	}
	public void EcoMode(){
		if ((StartWihEco || meshResolution > .5) && !Eco) {
			Eco = true;
			StaticCubes = GameObject.FindGameObjectsWithTag ("Obstacle");
			RigidCubes = GameObject.FindGameObjectsWithTag ("Box");
			ObstaclesB = new Transform[RigidCubes.Length + StaticCubes.Length];

			int i = 0;
			for (; i < StaticCubes.Length; i++) {
				ObstaclesB [i] = StaticCubes [i].transform;
			}
			for (int n = 0; n < RigidCubes.Length; n++) {
				ObstaclesB [i] = RigidCubes [n].transform;
				i++;
			}
			StartCoroutine (FindClosest ());
		}
	}
	/// <summary>
	/// Uses object centres instead of corners and has no upper clamp. For example, d = 2 gives 5 −
	/// 1 = 4.
	/// </summary>
	IEnumerator FindClosest(){
		while (Eco) {
			float closestD = viewRadius;
			for (int i = 0; i < ObstaclesB.Length; i++) {
				float td = Vector3.Distance (t.position, ObstaclesB[i].position);
				if (td < closestD) {
					closestD = td;
				}
			}
			meshResolution = 5 - closestD * .5f;
			if (meshResolution < 0.5f) {
				meshResolution = 0.5f;
			}
			yield return null;
		}
	}
	void Start() {
		t = transform;
		yPos = t.position.y;
		viewMesh = new Mesh ();
		viewMesh.name = "View Mesh";
		viewMeshFilter.mesh = viewMesh;
		if (StartWihEco) {
			FindAllObstacles ();
		}
	}


	void LateUpdate() {
		DrawFieldOfView();
	}

	void DrawFieldOfView() {
		// For example, a viewAngle of 90 and a meshResolution of 2 give 180 steps of 0.5 degrees.
		// The loop casts stepCount + 1 rays so that both ends of the arc are covered.
		int stepCount = Mathf.RoundToInt (viewAngle * meshResolution);
		float stepAngleSize = viewAngle / stepCount;
		List<Vector3> viewPoints = new List<Vector3>();
		ViewCastInfo oldViewCast = new ViewCastInfo ();
		for (int i = 0; i <= stepCount; i++) {
			float angle = t.eulerAngles.y - viewAngle / 2 + stepAngleSize * i;
			ViewCastInfo newViewCast = ViewCast (angle);

			if (i > 0) {
				bool edgeDstThresholdExceeded = Mathf.Abs (oldViewCast.dst - newViewCast.dst) > edgeDstThreshold;
				// A change between hit and miss, or a distance jump beyond edgeDstThreshold
				// between two hits, means an obstacle edge lies between the two rays.
				if (oldViewCast.hit != newViewCast.hit || (oldViewCast.hit && newViewCast.hit && edgeDstThresholdExceeded)) {
					EdgeInfo edge = FindEdge (oldViewCast, newViewCast);
					// Vector3.zero means the bisection never moved that side, so no point was
					// found for it.
					if (edge.pointA != Vector3.zero) {
						viewPoints.Add (edge.pointA);
					}
					if (edge.pointB != Vector3.zero) {
						viewPoints.Add (edge.pointB);
					}
				}
			}


			viewPoints.Add (newViewCast.point);
			oldViewCast = newViewCast;
		}

		// Vertex 0 is the viewer at the local origin. Each triangle fans from it to two
		// consecutive points, so n points give n − 1 triangles.
		int vertexCount = viewPoints.Count + 1;
		Vector3[] vertices = new Vector3[vertexCount];
		int[] triangles = new int[(vertexCount-2) * 3];

		vertices [0] = Vector3.zero;
		for (int i = 0; i < vertexCount - 1; i++) {
			vertices [i + 1] = t.InverseTransformPoint (viewPoints [i]);

			if (i < vertexCount - 2) {
				triangles[i * 3] = 0;
				triangles[i * 3 + 1] = i + 1;
				triangles[i * 3 + 2] = i + 2;
			}
		}

		viewMesh.Clear ();

		viewMesh.vertices = vertices;
		viewMesh.triangles = triangles;
		viewMesh.RecalculateNormals ();
	}


	/// <summary>
	/// Halves the angle interval edgeResolveIterations times. A midpoint that matches the min cast,
	/// with the same hit state and distance within the threshold, moves the min bound; any other
	/// midpoint moves the max bound. It returns the last point found on each side.
	/// </summary>
	EdgeInfo FindEdge(ViewCastInfo minViewCast, ViewCastInfo maxViewCast) {
		float minAngle = minViewCast.angle;
		float maxAngle = maxViewCast.angle;
		Vector3 minPoint = Vector3.zero;
		Vector3 maxPoint = Vector3.zero;

		for (int i = 0; i < edgeResolveIterations; i++) {
			float angle = (minAngle + maxAngle) / 2;
			ViewCastInfo newViewCast = ViewCast (angle);

			bool edgeDstThresholdExceeded = Mathf.Abs (minViewCast.dst - newViewCast.dst) > edgeDstThreshold;
			if (newViewCast.hit == minViewCast.hit && !edgeDstThresholdExceeded) {
				minAngle = angle;
				minPoint = newViewCast.point;
			} else {
				maxAngle = angle;
				maxPoint = newViewCast.point;
			}
		}

		return new EdgeInfo (minPoint, maxPoint);
	}


	ViewCastInfo ViewCast (Vector3 dir) {
		RaycastHit hit;

		if (Physics.Raycast (t.position, dir, out hit, viewRadius, obstacleMask)) {
			return new ViewCastInfo (true, hit.point, hit.distance, 0);
		} else {
			return new ViewCastInfo (false, t.position + dir * viewRadius, viewRadius, 0);
		}
	}
	ViewCastInfo ViewCast (float globalAngle) {
		Vector3 dir = DirFromAngle (globalAngle, true);
		RaycastHit hit;

		if (Physics.Raycast (t.position, dir, out hit, viewRadius, obstacleMask)) {
			return new ViewCastInfo (true, hit.point, hit.distance, globalAngle);
		} else {
			return new ViewCastInfo (false, t.position + dir * viewRadius, viewRadius, globalAngle);
		}
	}



	/// <summary>
	/// Degrees are measured clockwise from +Z about Y, so 0 gives (0,0,1) and 90 gives (1,0,0). A
	/// local angle first has the object's yaw added.
	/// </summary>
	public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal){
		if (!angleIsGlobal) {
			angleInDegrees += t.eulerAngles.y;
		}
		return new Vector3 (Mathf.Sin (angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos (angleInDegrees * Mathf.Deg2Rad));
	}

	public struct ViewCastInfo {
		public bool hit;
		public Vector3 point;
		public float dst;
		public float angle;

		public ViewCastInfo(bool _hit, Vector3 _point, float _dst, float _angle) {
			hit = _hit;
			point = _point;
			dst = _dst;
			angle = _angle;
		}
	}
	public struct EdgeInfo {
		public Vector3 pointA;
		public Vector3 pointB;

		public EdgeInfo(Vector3 _pointA, Vector3 _pointB) {
			pointA = _pointA;
			pointB = _pointB;
		}
	}
}
