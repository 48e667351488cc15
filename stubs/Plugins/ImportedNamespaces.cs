// Declares the plugin namespaces that src/ imports and uses nothing from (DOTween, More Effective
// Coroutines, CnControls, Facebook SDK, Stan's Assets, Google Play Games utils, Volumetric Lines utils).
namespace DG.Tweening { internal class NamespaceMarker { } }
namespace MEC { internal class NamespaceMarker { } }
namespace CnControls { internal class NamespaceMarker { } }
namespace Facebook.Unity { internal class NamespaceMarker { } }
namespace SA.Common.Pattern { internal class NamespaceMarker { } }
namespace GooglePlayGames.OurUtils { internal class NamespaceMarker { } }
namespace VolumetricLines.Utils { internal class NamespaceMarker { } }
