/*
 * Records skid points in a fixed ring of 2048 sections and rebuilds one mesh from them on each
 * frame in which a mark was added. A caller passes AddSkidMark the index it got back from its
 * previous call, or -1 to start a new strip. Each section that links to an earlier one becomes a
 * quad between that earlier section's left and right edge points and its own. AddSkidMark sets a
 * flag that LateUpdate clears after rebuilding, so many marks added in one frame cost one rebuild
 * of the MeshFilter's mesh.
 */
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so with several instances the last one to wake wins.
    /// </summary>
    public static Skidmarks instance;

    /// <summary>
    /// Ring capacity: once more marks than this have been added, new marks overwrite the oldest
    /// slots.
    /// </summary>
    const int maxMarks = 2048;
    /// <summary>
    /// Marks are lifted this far along the surface normal so the strip sits just above the ground.
    /// </summary>
    const float groundOffset = 0.01f;

    /// <summary>
    /// Total marks ever added, never reset; the slot for a mark is numMarks % maxMarks.
    /// </summary>
    int numMarks;
    markSection[] skidmarks;

    bool updated;

    /// <summary>
    /// One point of a strip: posl and posr are its edge points, and lastIndex is the previous
    /// mark's running index, or -1 at a strip start.
    /// </summary>
    class markSection
    {
        public Vector3 pos = Vector3.zero;
        public Vector3 normal = Vector3.zero;
        public Vector4 tangent = Vector4.zero;
        public Vector3 posl = Vector3.zero;
        public Vector3 posr = Vector3.zero;
        public float intensity;
        public int lastIndex;
    }

    void Awake()
    {
        instance = this;
        skidmarks = new markSection[maxMarks];
        for (int i = 0; i < maxMarks; i++)
        {
            skidmarks[i] = new markSection();
        }
        if (GetComponent<MeshFilter>().mesh == null)
        {
            GetComponent<MeshFilter>().mesh = new Mesh();
        }
    }

    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float markWidth)
    {
        // Intensity is capped at 1, and a negative value adds nothing and returns -1, so the
        // caller's next mark starts a fresh strip.
        if (intensity > 1.0f) intensity = 1.0f;
        if (intensity < 0) return -1;

        markSection curMark = skidmarks[numMarks % maxMarks];

        curMark.pos = pos + normal * groundOffset;
        curMark.normal = normal;
        curMark.intensity = intensity;
        curMark.lastIndex = lastIndex;

        // Edges need a direction of travel, so a strip start gets none here; dir × normal is a
        // sideways vector on the surface, and each edge sits half the width out, e.g. width 0.4
        // gives 0.2 per side.
        if (lastIndex != -1)
        {
            markSection lastMark = skidmarks[lastIndex % maxMarks];

            Vector3 dir = (curMark.pos - lastMark.pos);
            Vector3 curvatureNormal = Vector3.Cross(dir, normal).normalized;

            curMark.posl = curMark.pos + curvatureNormal * markWidth * 0.5f;
            curMark.posr = curMark.pos - curvatureNormal * markWidth * 0.5f;
            curMark.tangent = new Vector4(curvatureNormal.x, curvatureNormal.y, curvatureNormal.z, 1.0f);

            // A strip start gets this mark's tangent and edge points, so the first quad of the
            // strip has two usable edges.
            if (lastMark.lastIndex == -1)
            {
                lastMark.tangent = curMark.tangent;
                lastMark.posl = curMark.pos + curvatureNormal * markWidth * 0.5f;
                lastMark.posr = curMark.pos - curvatureNormal * markWidth * 0.5f;
            }
        }

        numMarks++;

        updated = true;
        // Returns the running index, not the ring slot, so the caller can pass it straight back as
        // lastIndex.
        return numMarks - 1;
    }

    void LateUpdate()
    {
        if (!updated) return;
        updated = false;

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        int num = 0;

        // First pass counts quads to size the arrays; a mark qualifies if it links back and its
        // predecessor is still within the last maxMarks marks, e.g. with numMarks 2100, lastIndex
        // must exceed 52.
        for (int i = 0; (i < numMarks) && (i < maxMarks); i++)
        {
            if ((skidmarks[i].lastIndex != -1) && (skidmarks[i].lastIndex > numMarks - maxMarks))
            {
                num++;
            }
        }

        Vector3[] vertices = new Vector3[num* 4];
        Vector3[] normals = new Vector3[num * 4];
        Vector4[] tangents = new Vector4[num * 4];
        Color[] colors = new Color[num * 4];
        Vector2[] uvs = new Vector2[num * 4];
        int[] triangles = new int[num * 6];

        num = 0;

        for (int i = 0; (i < numMarks) && (i < maxMarks); i++)
        {
            if ((skidmarks[i].lastIndex != -1) && (skidmarks[i].lastIndex > numMarks - maxMarks))
            {
                markSection curMark = skidmarks[i];
                markSection lastMark = skidmarks[curMark.lastIndex % maxMarks];

                // Vertices 0 and 1 of each quad are the previous mark's edges, 2 and 3 the current
                // mark's.
                vertices[num * 4] = lastMark.posl;
                vertices[num * 4 + 1] = lastMark.posr;

                vertices[num * 4 + 2] = curMark.posl;
                vertices[num * 4 + 3] = curMark.posr;

                normals[num * 4] = lastMark.normal;
                normals[num * 4 + 1] = lastMark.normal;

                normals[num * 4 + 2] = curMark.normal;
                normals[num * 4 + 3] = curMark.normal;

                tangents[num * 4] = lastMark.tangent;
                tangents[num * 4 + 1] = lastMark.tangent;

                tangents[num * 4 + 2] = curMark.tangent;
                tangents[num * 4 + 3] = curMark.tangent;

                // Mark intensity is carried in the alpha of a black vertex colour.
                colors[num * 4] = new Color(0, 0, 0, lastMark.intensity);
                colors[num * 4 + 1] = new Color(0, 0, 0, lastMark.intensity);

                colors[num * 4 + 2] = new Color(0, 0, 0, curMark.intensity);
                colors[num * 4 + 3] = new Color(0, 0, 0, curMark.intensity);

                uvs[num * 4] = new Vector2(0, 0);
                uvs[num * 4 + 1] = new Vector2(1, 0);
                uvs[num * 4 + 2] = new Vector2(0, 1);
                uvs[num * 4 + 3] = new Vector2(1, 1);

                // Indices are written out of order, giving triangles (0,2,1) and (2,3,1) for the
                // quad's winding.
                triangles[num * 6] = num * 4;
                triangles[num * 6 + 2] = num * 4 + 1;
                triangles[num * 6 + 1] = num * 4 + 2;

                triangles[num * 6 + 3] = num * 4 + 2;
                triangles[num * 6 + 5] = num * 4 + 1;
                triangles[num * 6 + 4] = num * 4 + 3;

                num++;
            }
        }

        // Vertices go in before triangles because Unity checks triangle indices against the mesh's
        // current vertex count.
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.tangents = tangents;
        mesh.triangles = triangles;
        mesh.colors = colors;
        mesh.uv = uvs;
    }
}
