/*
 * Project namespaces that files import and take nothing from.
 */
namespace Lorvizo.LogicConstructor { internal class NamespaceMarker { } }
namespace Stores { internal class NamespaceMarker { } }
namespace Core { internal class NamespaceMarker { } }
namespace Security { internal class NamespaceMarker { } }
namespace GarageCar { internal class NamespaceMarker { } }
namespace AssemblyCSharp { internal class NamespaceMarker { } }
namespace SCR.Debugging { internal class NamespaceMarker { } }
namespace ELLETECSoundEngine { internal class NamespaceMarker { } }
