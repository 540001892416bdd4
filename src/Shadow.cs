/*
 * Rebuilds a mesh every physics step from points around this object. The points are its position,
 * the corners and edge midpoints of a square of half-size viewRadius, and obstacle corners that a
 * raycast reaches directly. Start records the height used for every point and caches the four
 * horizontal corners of each collider tagged Obstacle in a Box. Draw then fills the vertex array
 * and assigns one quad's triangle indices.
 */
using UnityEngine;


public class Shadow : MonoBehaviour {
	
	class Box{
		public Vector3[] points;
		public Box(BoxCollider c){
			points = GetEdges (c);
		}
		/// <summary>
		/// The corners take the bounds' min and max x and z, placed at yPos rather than at the
		/// collider's own height.
		/// </summary>
		Vector3[] GetEdges(BoxCollider thisBox){
			return new Vector3[]{
				new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.max.z), 
				new Vector3(thisBox.bounds.max.x, yPos, thisBox.bounds.min.z), 
				new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.max.z),
				new Vector3(thisBox.bounds.min.x, yPos, thisBox.bounds.min.z)};
		}
	}
	GameObject[] temp;
	Box[] Obstacles;
	public float viewRadius = 7;
	[Range(0,360)]
	public float viewAngle = 360;
	/// <summary>
	/// This is static, so every Shadow shares the height set by the last one to run Start, and Box
	/// reads it when computing corners.
	/// </summary>
	static float yPos;
	void OnDrawGizmos() {
		if (verticles == null)
			return;
		Gizmos.color = Color.black;
		for(int i = 0; i < verticles.Length; i++)
			Gizmos.DrawSphere(verticles[i], 0.1f);
	}
	MeshFilter viewMeshFilter;
	Mesh viewMesh;
	Transform t;
	// Use this for initialization
	void Start () {
		t = transform;
		yPos = t.position.y;
		viewMeshFilter = GetComponent<MeshFilter> ();
		viewMesh = new Mesh ();
		viewMesh.name = "View Mesh";
		viewMeshFilter.mesh = viewMesh;
		temp = GameObject.FindGameObjectsWithTag ("Obstacle");
		Obstacles = new Box[temp.Length];
		for (int i = 0; i < Obstacles.Length; i++) {
			Obstacles [i] = new Box (temp [i].GetComponent<BoxCollider>());
		}
	}

	Vector3[] verticles;

	void Draw(){
		// 9 slots for the centre and square, then 4 for each obstacle's corners.
		verticles = new Vector3[9 + Obstacles.Length * 4];

		verticles [0] = transform.position;
		verticles [1] = new Vector3 (t.position.x - viewRadius, yPos, t.position.z - viewRadius);
		verticles [2] = new Vector3 (t.position.x - viewRadius, yPos, t.position.z + viewRadius);
		verticles [3] = new Vector3 (t.position.x + viewRadius, yPos, t.position.z - viewRadius);
		verticles [4] = new Vector3 (t.position.x + viewRadius, yPos, t.position.z + viewRadius);

		verticles [5] = new Vector3 (t.position.x - viewRadius, yPos, t.position.z);
		verticles [6] = new Vector3 (t.position.x + viewRadius, yPos, t.position.z);
		verticles [7] = new Vector3 (t.position.x, yPos, t.position.z - viewRadius);
		verticles [8] = new Vector3 (t.position.x, yPos, t.position.z + viewRadius);

		RaycastHit hit;
		// j advances only for kept corners, so any slots past it keep their default zero vectors.
		int j = 9;
		for(int i = 0; i < Obstacles.Length; i++){
			for(int y = 0; y < 4; y++){
				Debug.DrawRay(transform.position, (Obstacles[i].points[y] - transform.position)*2);
					// The ray length is capped at viewRadius, so farther corners are never added.
					if (Physics.Raycast (transform.position, Obstacles [i].points [y] - transform.position, out hit, viewRadius)) {
						// Only keeps a corner when the ray lands on it, not on a face in front
						// of it; == on vectors allows for float error.
						if (hit.point == Obstacles [i].points [y]) {
							verticles [j] = hit.point;
							j++;
						} else {
							print ("dd");
						}

				}			
			}
		}
		int xSize = 1;
		int zSize = 1;
		int[] triangles = new int[xSize * zSize * 6];
		// With xSize and zSize at 1 this yields one quad, triangles (0,2,1) and (1,2,3), so only
		// the first four vertices are drawn.
		for (int tri = 0, vert = 0, y = 0; y < zSize; y++, vert++) {
			for (int x = 0; x < xSize; x++, tri += 6, vert++) {
				triangles [tri] = vert;
				triangles [tri + 3] = triangles [tri + 2] = vert + 1;
				triangles [tri + 4] = triangles [tri + 1] = vert + xSize + 1;
				triangles [tri + 5] = vert + xSize + 2;
			}
		}

		// Clearing first drops the old triangles before the vertex array, whose length can change,
		// is replaced.
		viewMesh.Clear();
		viewMesh.vertices = verticles;
		viewMesh.triangles = triangles;

		viewMesh.RecalculateNormals();
	}
	void FixedUpdate(){
		Draw ();
	}

}
