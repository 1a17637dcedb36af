// Placeholders for namespaces that the plug-in's files import and use nothing from: one internal
// type each, so that the imports resolve.
namespace BepInEx.Configuration { internal class Placeholder { } }
namespace Landfall.Modding { internal class Placeholder { } }
namespace Landfall.TABS.ActionMenu { internal class Placeholder { } }
namespace Landfall.TABS.UnitEditor { internal class Placeholder { } }
namespace Landfall.TABS.AI.Components.Tags { internal class Placeholder { } }
namespace TFBGames { internal class Placeholder { } }
namespace Unity { internal class Placeholder { } }
namespace UnityEngineInternal { internal class Placeholder { } }
namespace I2.Loc { internal class Placeholder { } }
namespace PoolManager { internal class Placeholder { } }
namespace SLMAcore { internal class Placeholder { } }
