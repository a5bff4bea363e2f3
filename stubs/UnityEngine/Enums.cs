// Stand-in for the engine's plain enums, with the values the game's files name.
namespace UnityEngine
{
	public enum FontStyle { Normal, Bold }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { RGB24 = 3 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { Return = 13, Escape = 27, Space = 32, A = 97, D = 100, I = 105, S = 115, T = 116, LeftControl = 306 }
	public enum PrimitiveType { Plane = 4, Quad = 5 }
	public enum ForceMode { Force = 0, Impulse = 1 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum AudioType { MPEG = 13 }
	public enum AudioVelocityUpdateMode { Auto, Fixed }
	public enum RenderingPath { VertexLit = 0, Forward = 1 }
}
