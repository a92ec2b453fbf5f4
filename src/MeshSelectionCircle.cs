/*
 * Builds two meshes under this object at Start. The first is a 64-triangle fan disc of radius
 * _radius with planar UVs. When a sensor is set, the second is a ring between _radius and
 * _radiusOuter, split into one text band per sensor area. MeshBuilder collects triangles with
 * three fresh vertices each and writes them into a new Mesh. Angles are fractions of a turn
 * running clockwise from +z when seen from above, and each BuildCircle call adds another Platform
 * and Menu child.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshBuilder
{
    List<Vector3> vertices = new List<Vector3>();
    List<Vector2> uvs = new List<Vector2>();
    List<int> triangles = new List<int>();

    public void AddTriangle(Vector3 v1, Vector3 v2, Vector3 v3, Vector2 uv1, Vector2 uv2, Vector2 uv3)
    {
        // Vertices are never shared, so after RecalculateNormals each triangle keeps its own face
        // normal and renders flat-shaded.
        int idx = vertices.Count;

        vertices.Add(v1);
        vertices.Add(v2);
        vertices.Add(v3);

        uvs.Add(uv1);
        uvs.Add(uv2);
        uvs.Add(uv3);

        triangles.Add(idx);
        triangles.Add(idx + 1);
        triangles.Add(idx + 2);
    }

    public void BuildMesh(MeshFilter filter)
    {
        // Each call assigns a new Mesh. The lists are kept, so a second call rebuilds the same
        // triangles, and the default 16-bit index format limits a build to 65535 vertices.
        filter.sharedMesh = new Mesh();
        filter.sharedMesh.SetVertices(vertices);
        filter.sharedMesh.SetUVs(0, uvs);
        filter.sharedMesh.SetTriangles(triangles, 0);
        filter.sharedMesh.RecalculateNormals();
    }
}

public class MeshSelectionCircle : MonoBehaviour
{
    const int _segments = 64;
    public TargetLocationAngleSensor _sensor;

    public float _radius = 2.5f;
    public float _radiusOuter = 2.75f;
    public float _offsetTextY = 0.1f;
    public float _deltaTextY = 0.15f;

    public Material _podestMaterial;
    public Material _menuMaterial;

    void Start()
    {
        BuildCircle();
    }

    public void BuildCircle()
    {
        BuildPlatform();
        if (_sensor != null)
        {
            // Only the number of areas is used, counted by enumerating them once.
            var areas = _sensor.GetAreas();
            int areaCount = 0;
            foreach (var area in areas)
            {
                areaCount++;
            }
            BuildMenu(areaCount);
        }
    }

    private void BuildPlatform()
    {
        MeshBuilder mb = new MeshBuilder();

        var v1 = GetVectorFromAngle(0);
        var v2 = GetVectorFromAngle(1f / _segments);
        // Disc UVs map x and z from the range -1..1 to 0..1, with the centre at (0.5, 0.5).
        var uv1 = (0.5f * new Vector2(v1.x, v1.z)).Add(0.5f);
        var uv2 = (0.5f * new Vector2(v2.x, v2.z)).Add(0.5f);

        for (int i = 1; i <= _segments; i++)
        {
            // Centre, v1, v2 wind clockwise seen from above, so the disc faces +y under Unity's
            // clockwise front-face rule.
            mb.AddTriangle(Vector3.zero, _radius * v1, _radius * v2, 0.5f * Vector2.one, uv1, uv2);

            v1 = v2;
            uv1 = uv2;
            v2 = GetVectorFromAngle((float)(i + 1) / _segments);
            uv2 = (0.5f * new Vector2(v2.x, v2.z)).Add(0.5f);
        }

        GameObject podestGO = new GameObject("Platform");
        podestGO.transform.parent = transform;
        var mf = podestGO.AddComponent<MeshFilter>();
        var mr = podestGO.AddComponent<MeshRenderer>();
        mr.material = _podestMaterial;

        mb.BuildMesh(mf);
    }

    private void BuildMenu(int areaCount)
    {
        // Segments per area are floor(64/areaCount + 1), e.g. areaCount=5 gives floor(13.8)=13 and
        // totalSegs=65, so the ring can use more than 64 segments.
        float numSegmentsFloat = _segments / (float)areaCount;
        numSegmentsFloat = Mathf.Floor(numSegmentsFloat + 1.0f);
        int numSegments = Mathf.FloorToInt(numSegmentsFloat);

        int totalSegs = areaCount * numSegments;

        MeshBuilder mb = new MeshBuilder();

        var v1 = GetVectorFromAngle(0);
        var v2 = GetVectorFromAngle(1f / totalSegs);

        Vector2 uv1, uv2, uv3, uv4;

        // texture x coordinate offset for each new text column -> divide 1 by number of columns
        float textureColumnOffsetX = 1.0f / numSegmentsFloat;

        // texture y offset for each row -> add offset on each drawn emissive surfaces
        float offsetY = _offsetTextY;
        float vertPlus = offsetY + _deltaTextY;

        // The inner radius takes the upper V (vertPlus) and the outer radius the lower V
        // (offsetY). U starts at 1 and falls by 1/numSegmentsFloat per quad; with areaCount 5 that
        // step is 1/13, and one area's 13 quads span U from 1 to 0.
        uv1 = new Vector2(1.0f, vertPlus); // top left
        uv3 = new Vector2(1.0f, offsetY); // bottom left
        uv2 = new Vector2(1.0f - textureColumnOffsetX, vertPlus); // top right
        uv4 = new Vector2(1.0f - textureColumnOffsetX, offsetY); // bottom right

        int counter = 0;

        for (int i = 1; i <= totalSegs; i++)
        {
            // Both triangles wind clockwise seen from above, like the disc, so the ring faces up
            // too.
            mb.AddTriangle(_radius * v1, _radiusOuter * v1, _radiusOuter * v2, uv1, uv3, uv4);
            mb.AddTriangle(_radius * v2, _radius * v1, _radiusOuter * v2, uv2, uv1, uv4);

            counter++;

            // After each area's numSegments quads, U restarts at 1 and V rises by _deltaTextY so
            // the next area reads the next text row. For example, with offset 0.1 and delta 0.15,
            // area 0 uses V 0.1–0.25 and area 1 uses 0.25–0.4.
            if (counter == numSegments)
            {
                counter = 0;

                v1 = v2;
                uv1.x = uv2.x;
                uv3.x = uv4.x;
                v2 = GetVectorFromAngle((i + numSegmentsFloat - numSegments) / totalSegs);

                // draw one segment on contrast background
                textureColumnOffsetX = 1.0f;
                // For this extra quad both U edges are 0, so it samples the texture's first column
                // at the current row.
                uv2.x = 1.0f - textureColumnOffsetX;
                uv4.x = 1.0f - textureColumnOffsetX;
                mb.AddTriangle(_radius * v1, _radiusOuter * v1, _radiusOuter * v2, uv1, uv3, uv4);
                mb.AddTriangle(_radius * v2, _radius * v1, _radiusOuter * v2, uv2, uv1, uv4);

                textureColumnOffsetX = 0.0f;
                
                uv2.x = 1.0f - textureColumnOffsetX;
                uv4.x = 1.0f - textureColumnOffsetX;

                offsetY += _deltaTextY;
                vertPlus += _deltaTextY;
                uv1.y = vertPlus;
                uv2.y = vertPlus;
                uv3.y = offsetY;
                uv4.y = offsetY;
            }

            v1 = v2;
            uv1.x = uv2.x;
            uv3.x = uv4.x;
            v2 = GetVectorFromAngle((float)(i + 1) / totalSegs);
            // After quad k of an area, the next quad ends at U = 1 - (k+1)/numSegmentsFloat, for
            // example 1 - 2/13 after the first quad when numSegmentsFloat is 13.
            textureColumnOffsetX = (counter + 1.0f) / numSegmentsFloat;
            uv2.x = 1.0f - textureColumnOffsetX;
            uv4.x = 1.0f - textureColumnOffsetX;
        }

        GameObject menuGO = new GameObject("Menu");
        menuGO.transform.parent = transform;
        var mf = menuGO.AddComponent<MeshFilter>();
        var mr = menuGO.AddComponent<MeshRenderer>();
        mr.material = _menuMaterial;

        mb.BuildMesh(mf);
    }

    /// <summary>
    /// Maps a fraction of a turn to a unit vector in the XZ plane: 0 gives +z, 0.25 gives +x and
    /// 0.5 gives -z.
    /// </summary>
    Vector3 GetVectorFromAngle(float angleNormalized)
    {
        Vector3 dir;
        dir = new Vector3();
        float angleRad = 2 * Mathf.PI * angleNormalized;
        dir.x = Mathf.Sin(angleRad);
        dir.z = Mathf.Cos(angleRad);
        return dir;
    }
}
