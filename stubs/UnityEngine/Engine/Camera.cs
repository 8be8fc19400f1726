// Stand-in for Unity: Camera with a plain top-down projection, Screen and GeometryUtility; nothing is drawn.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    // Screen (x, y) is world (x, z), PixelsPerUnit pixels to a unit, with the camera's world x, z at the
    // screen centre; the camera's rotation is ignored. ScreenPointToRay starts at the camera's height and
    // points straight down, so src's 100-unit raycasts reach the ground only from a camera below y = 100.
    public class Camera : Behaviour
    {
        internal const float PixelsPerUnit = 10f;

        public RenderTexture targetTexture;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 eye = transform.position;
            Vector3 origin = new Vector3(eye.x + (position.x - Screen.width / 2f) / PixelsPerUnit, eye.y,
                eye.z + (position.y - Screen.height / 2f) / PixelsPerUnit);
            return new Ray(origin, new Vector3(0f, -1f, 0f));
        }

        // z is the depth below the camera, as Unity gives the distance from the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * PixelsPerUnit + Screen.width / 2f,
                (position.z - eye.z) * PixelsPerUnit + Screen.height / 2f, eye.y - position.y);
        }

        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }
    }

    public static class GeometryUtility
    {
        // The four sides of the screen rectangle on the ground, normals pointing inward.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 eye = camera.transform.position;
            float halfWidth = Screen.width / 2f / Camera.PixelsPerUnit;
            float halfHeight = Screen.height / 2f / Camera.PixelsPerUnit;
            return new[]
            {
                new Plane(new Vector3(1f, 0f, 0f), new Vector3(eye.x - halfWidth, 0f, eye.z)),
                new Plane(new Vector3(-1f, 0f, 0f), new Vector3(eye.x + halfWidth, 0f, eye.z)),
                new Plane(new Vector3(0f, 0f, 1f), new Vector3(eye.x, 0f, eye.z - halfHeight)),
                new Plane(new Vector3(0f, 0f, -1f), new Vector3(eye.x, 0f, eye.z + halfHeight))
            };
        }

        // True unless the bounds lie wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 normal = plane.normal;
                Vector3 extents = bounds.extents;
                Vector3 farthest = bounds.center + new Vector3(normal.x >= 0f ? extents.x : -extents.x,
                    normal.y >= 0f ? extents.y : -extents.y, normal.z >= 0f ? extents.z : -extents.z);
                if (plane.GetDistanceToPoint(farthest) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
