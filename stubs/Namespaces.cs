// Stand-ins for namespaces that the game's scripts name only in `using` lines (Engine, Engine.Utility, Enhance, Stores).
// An empty namespace is not emitted into an assembly, so each holds one internal marker class.
namespace Engine { internal static class Marker { } }
namespace Engine.Utility { internal static class Marker { } }
namespace Enhance { internal static class Marker { } }
namespace Stores { internal static class Marker { } }
