// Stand-in for the Unity engine's Camera, Screen, Input, KeyCode, GUI and the Rect/Matrix4x4 values they use.
// Screen is a fixed 1920x1080; a camera maps screen points orthographically around its position; there is no
// input device (no key is ever down, the mouse stays where it is set).
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Identity unless set, and never read by the point conversions below; Unity's default is
        /// the projection built from the camera's settings.
        /// </summary>
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;

        /// <summary>The first enabled camera on an active object, as the engine's main camera.</summary>
        public static Camera main => System.Array.Find(FindObjectsOfType<Camera>(), c => c.enabled);

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>
        /// Ignores rotation and projection; Unity converts through the camera's full view and
        /// projection, so results differ for a rotated or perspective camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                               p.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                               p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = transform.position;
            return new Vector3((position.x - p.x) / UnitsPerPixel + Screen.width / 2f,
                               (position.y - p.y) / UnitsPerPixel + Screen.height / 2f,
                               position.z - p.z);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27
    }

    public static class Input
    {
        /// <summary>The pointer position in pixels; a start program or test may move it.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return false; }

        public static string[] GetJoystickNames() { return new string[0]; }
    }

    public static class GUI
    {
        /// <summary>Immediate-mode button: never drawn, so never clicked.</summary>
        public static bool Button(Rect position, string text) { return false; }
    }

    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };

        public float this[int row, int column]
        {
            get { return this[row + column * 4]; }
            set { this[row + column * 4] = value; }
        }

        float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }
    }
}
