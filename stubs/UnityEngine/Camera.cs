// Stand-in for the Unity engine (UnityEngine): Camera projection and GeometryUtility frustum tests.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public bool orthographic, allowHDR = true;
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
        public RenderTexture targetTexture;
        public int cullingMask = -1;
        float? _aspect;
        Matrix4x4? _proj, _cull;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// The full target or screen size is used, because this stub has no viewport rect to scale
        /// it the way Unity's Camera.rect does.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        /// <summary>
        /// A set aspect sticks here, and there is no ResetAspect to go back to the computed one.
        /// </summary>
        public float aspect { get => _aspect ?? (float)pixelWidth / pixelHeight; set => _aspect = value; }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_proj.HasValue) return _proj.Value;
                float h = orthographicSize, w = h * aspect;
                return orthographic ? Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane)
                    : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            // A set matrix is kept for good, because there is no ResetProjectionMatrix here to
            // return to the computed one as in Unity.
            set => _proj = value;
        }

        // Camera space is right-handed: the camera looks down -z; scale is ignored.
        public Matrix4x4 worldToCameraMatrix =>
            Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;

        public Matrix4x4 cullingMatrix { get => _cull ?? projectionMatrix * worldToCameraMatrix; set => _cull = value; }
        public void ResetCullingMatrix() => _cull = null;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = worldToCameraMatrix.MultiplyPoint3x4(p);
            var c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
            return new Vector3((c.x / c.w + 1) * 0.5f, (c.y / c.w + 1) * 0.5f, -v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ViewportPointToRay(Vector3 p)
        {
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            var a = inv.MultiplyPoint(new Vector3(2 * p.x - 1, 2 * p.y - 1, -1));
            var b = inv.MultiplyPoint(new Vector3(2 * p.x - 1, 2 * p.y - 1, 1));
            return new Ray(a, b - a);
        }

        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(new Vector3(p.x / pixelWidth, p.y / pixelHeight));
    }

    public sealed class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) =>
            CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);

        // Left, right, bottom, top, near, far; normals point inwards.
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
        {
            var planes = new Plane[6];
            var r3 = m.GetRow(3);
            for (int i = 0; i < 6; i++)
            {
                var r = m.GetRow(i / 2);
                var v = i % 2 == 0 ? r3 + r : r3 - r;
                float l = ((Vector3)v).magnitude;
                planes[i] = new Plane((Vector3)v / l, v.w / l);
            }
            return planes;
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            var e = bounds.extents;
            foreach (var p in planes)
            {
                var n = p.normal;
                if (p.GetDistanceToPoint(bounds.center) + Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z < 0) return false;
            }
            return true;
        }
    }
}
