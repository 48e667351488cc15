/*
 * Project namespaces that files import and take nothing from.
 */
namespace Lorvizo.LogicConstructor { internal class LogicConstructorNamespace { } }
namespace Stores { internal class StoresNamespace { } }
namespace Core { internal class CoreNamespace { } }
namespace Security { internal class SecurityNamespace { } }
namespace GarageCar { internal class GarageCarNamespace { } }
namespace AssemblyCSharp { internal class AssemblyCSharpNamespace { } }
namespace SCR.Debugging { internal class DebuggingNamespace { } }
namespace ELLETECSoundEngine { internal class ELLETECSoundEngineNamespace { } }
