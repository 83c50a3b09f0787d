/*
 * Builds a row of quads across visualsWidth and, each frame, raises their top edges to follow the
 * audio spectrum, or copies another instance's vertices. Start works out the x ratio, builds the
 * mesh and fills a repeating pattern that gives each box one of four spectrum mixes. Without
 * master, Update runs UpdateHeights, which eases currentHeights toward spectrum-driven targets,
 * then UpdateMesh, which writes them into verticesArray. With master, Update reads the master's
 * array through GetVerticesArray and rescales its x values.
 */
using UnityEngine;
using System.Collections.Generic;

/// an utility class used in requiem, used to create a EKQ styled landscape
public class BoxVisuals : MonoBehaviour {
	/// the width of the landscape to create
	public float visualsWidth = 100f;
	/// the horizontal width of the landscape prism
	public float segmentWidth = 2f;
	/// <summary>
	/// Scales the half-width of each box's top edge; bottomWidthScale does the same for the bottom
	/// edge, so unequal values give trapezoids.
	/// </summary>
	public float topWidthScale = 1f;
	public float bottomWidthScale = 1f;
	/// the curve scaling the height of the landscape along its width
	public AnimationCurve scaleCurve;

	/// the master instance of BoxVisuals, all other instances copies the data from this one
	public BoxVisuals master;
	
	/// <summary>
	/// Four entries per box, in the order the corners are added, so index i*4 is box i's top-left
	/// corner.
	/// </summary>
	private List<Vector3> vertices = new List<Vector3>();
	private List<Vector3> normals = new List<Vector3>();
	private List<Vector2> uvs = new List<Vector2>();
	private List<Vector4> tangents = new List<Vector4>();

	private List<int> indices = new List<int>();
	/// <summary>
	/// Mix numbers 1 to 4 that UpdateHeights walks one entry per box.
	/// </summary>
	private List<int> binIndices = new List<int>();

	private List<float> currentHeights = new List<float>();

	private int boxCount;

	private Vector3[] verticesArray;

	private float[] sampleArray = new float[128];

	/// <summary>
	/// Example: segmentWidth 1 against the master's 2 gives 0.5, drawing the copied landscape at
	/// half width.
	/// </summary>
	private float scaleFrac;

	private int leftCullIndex;
	private int rightCullIndex;

	public Vector3[] GetVerticesArray()
	{
		return verticesArray;
	}

	// Use this for initialization
	void Start () {
		if (master != null)
			this.scaleFrac = this.segmentWidth/this.master.segmentWidth;

		CreateMesh();
		
		// Box 0 uses mix 1, box 1 mix 3, and box 12 starts the cycle over at mix 1.
		this.binIndices.Add(1);
		this.binIndices.Add(3);
		this.binIndices.Add(2);
		this.binIndices.Add(1);
		this.binIndices.Add(4);
		this.binIndices.Add(3);
		this.binIndices.Add(2);
		this.binIndices.Add(4);
		this.binIndices.Add(1);
		this.binIndices.Add(2);
		this.binIndices.Add(3);
		this.binIndices.Add(4);
	}

	private void AddBoxToMesh(Vector3 pos, float width, float height)
	{
		// Corners go top-left, top-right, bottom-right, bottom-left; 0.501 instead of 0.5 makes
		// neighbouring boxes overlap slightly.
		vertices.Add(pos + new Vector3(-width*0.501f*topWidthScale, height*0.501f));
		vertices.Add(pos + new Vector3(width*0.501f*topWidthScale, height*0.501f));
		vertices.Add(pos + new Vector3(width*0.501f*bottomWidthScale, -height*0.501f));
		vertices.Add(pos + new Vector3(-width*0.501f*bottomWidthScale, -height*0.501f));
		
		normals.Add(Vector3.zero);
		normals.Add(Vector3.zero);
		normals.Add(Vector3.zero);
		normals.Add(Vector3.zero);
		
		uvs.Add(Vector2.zero);
		uvs.Add(Vector2.zero);
		uvs.Add(Vector2.zero);
		uvs.Add(Vector2.zero);
		
		tangents.Add(Vector4.zero);
		tangents.Add(Vector4.zero);
		tangents.Add(Vector4.zero);
		tangents.Add(Vector4.zero);
		
		// Triangles (0,1,2) and (2,3,0) on the four new corners cover the quad.
		indices.Add(vertices.Count-4);
		indices.Add(vertices.Count-3);
		indices.Add(vertices.Count-2);
		
		indices.Add(vertices.Count-2);
		indices.Add(vertices.Count-1);
		indices.Add(vertices.Count-4);
		
		
	}
	
	private void CreateMesh()
	{
		Mesh mesh = this.GetComponent<MeshFilter>().mesh;
		
		// With visualsWidth 100 and spacing 2, the first box sits at -50 and the loop adds boxes
		// from -48 to 48, 50 in all.
		float currentX = -this.visualsWidth*0.5f;
		
		float currentSegWidth = this.segmentWidth;
		
		// A copy spaces its boxes by the master's width so its layout matches the master's before
		// x is rescaled.
		if (master != null)
			currentSegWidth = master.segmentWidth;
		
	// This first box is placed at y 100 and uses this instance's own segmentWidth.
	AddBoxToMesh(new Vector3(currentX,100,0),segmentWidth, 30);
			currentX += currentSegWidth;
			boxCount++;
			currentHeights.Add(0);
		
		while (currentX < this.visualsWidth*0.5f)
		{
			AddBoxToMesh(new Vector3(currentX,0,0),currentSegWidth, 30);
			currentX += currentSegWidth;
			boxCount++;
			currentHeights.Add(0);
		}
		
		verticesArray = vertices.ToArray();
		
		mesh.vertices = verticesArray;
		mesh.triangles = indices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.tangents = tangents.ToArray();
		mesh.uv = uvs.ToArray();
		
		this.GetComponent<MeshFilter>().mesh = mesh;
	}

	private void UpdateHeights()
	{
		AudioListener listener = Globals.Camera.GetComponent<AudioListener>();
		AudioListener.GetSpectrumData(sampleArray, 0, FFTWindow.BlackmanHarris);
		
		int binIndex = 0;
		float summedVolume = 0;
		
		foreach (float v in sampleArray)
			summedVolume += v;
			
		// A quarter of the total spectrum, used as the base for mixes 3 and 4.
		summedVolume *= 0.25f;
		
		for (int i = 0; i < this.boxCount; i++)
		{
			float height = 0;
		
			int binValue = this.binIndices[binIndex];
			
			binIndex++;
			if (binIndex == binIndices.Count)
				binIndex = 0;
		
			if (binValue == 1)
			{
				height += sampleArray[0]*0.3f;
				height += sampleArray[10]*10;
				height += sampleArray[30]*10;
			}
			
			if (binValue == 2)
			{
				height += sampleArray[5]*10;
				height += sampleArray[15]*15;
				height += sampleArray[35]*15;
			}
			
			if (binValue == 3)
			{
				// Mixes 3 and 4 start from the summed volume, so they also follow overall
				// loudness.
				height = summedVolume*0.33f;
				height += sampleArray[10]*10;
				height += sampleArray[25]*15;
				
				height += sampleArray[55]*15;
			
			}
			
			if (binValue == 4)
			{
				height = summedVolume*0.5f;
				height += sampleArray[20]*10;
				height += sampleArray[55]*15;
				height += sampleArray[100]*15;
			}

		
			// Reads the top-left x from the list, which keeps the built positions.
			float scale = this.scaleCurve.Evaluate(this.vertices[i*4].x*0.25f);
			// Example: scale 0.5 and height 0.2 give 10+5+5 = 20.
			float targetHeight = 10+scale*10+height*25;
			// Moves 10% of the way to the target on each call, smoothing spectrum jumps.
			this.currentHeights[i] = Mathf.Lerp(this.currentHeights[i], targetHeight, 0.1f);
		}
	}

	private void UpdateMesh()
	{
		for (int i = 0; i < this.boxCount; i++)
		{
			// Only the top corners move, to an absolute height; the bottom corners keep their
			// built y.
			this.verticesArray[i*4] = new Vector3(this.verticesArray[i*4].x, this.currentHeights[i], this.verticesArray[i*4].z);
			this.verticesArray[i*4+1] = new Vector3(this.verticesArray[i*4+1].x, this.currentHeights[i], this.verticesArray[i*4+1].z);
		}
		
		Mesh mesh = this.GetComponent<MeshFilter>().mesh;
		mesh.vertices = verticesArray;
	}

	private void UpdateCulling()
	{
	}

	// Update is called once per frame
	void Update () {
		if (this.master == null)
		{
			this.UpdateHeights();
			this.UpdateMesh();
			
		}
		else
		{
			Vector3[] masterVertices = this.master.GetVerticesArray();
			
			// This array must be at least as long as the master's; y and z are copied as they are.
			for (int i = 0; i < masterVertices.Length; i++)
			{
				this.verticesArray[i] = masterVertices[i];
				this.verticesArray[i].x = masterVertices[i].x*scaleFrac;
			}
			
			Mesh mesh = this.GetComponent<MeshFilter>().mesh;
			mesh.vertices = verticesArray;
		}
	}
}
