// Stand-in for the engine's rendering enums.
namespace UnityEngine.Rendering;

public enum GraphicsDeviceType { Null, Vulkan }
