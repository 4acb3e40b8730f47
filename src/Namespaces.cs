// Namespaces that usings name but whose types the code does not use.
namespace ads { }
namespace ArabicSupport { }
namespace Assets.Scripts.ABTesting { }
namespace Assets.Scripts.Controllers { }
namespace Assets.Scripts.Core { }
namespace Assets.Scripts.UI.Generators { }
namespace DG.Tweening { }
namespace I2.Loc { }
namespace InMobi { }
namespace PublicEnums { }
namespace Stores.Requests { }
namespace UnityEngine.Profiling { }
