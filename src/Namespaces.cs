/*
 * Namespaces that scripts import although nothing they use from them is part of the scripts.
 */
namespace ELRENOR.Audio { }
namespace ELRENOR.Core.Extension { }
namespace ELRENOR.DebugServices { }
namespace ELRENOR.Utils { }
namespace ALSATO.Audio { }
namespace ALSATO.Helpers { }
