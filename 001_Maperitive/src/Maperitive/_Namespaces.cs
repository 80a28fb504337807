// Maperitive namespaces that some files import but that hold no type of their own in this code base.
namespace Maperitive.Configuration { }
namespace Maperitive.Gui.Commands { }
namespace Maperitive.Gui.Events { }
namespace Maperitive.Gui.Rendering { }
namespace Maperitive.Gui.Wizards { }
namespace Maperitive.Infrastructure.FileSaving { }
namespace Maperitive.LooAddition { }
namespace Maperitive.Packaging { }
namespace Maperitive.Plugins { }
namespace Maperitive.Processing.InProcess { }
namespace Maperitive.Processing.ScriptCommands { }
namespace Maperitive.Properties { }
namespace Maperitive.Requests { }
namespace Maperitive.Schema { }
namespace Maperitive.ScriptCompletion { }
namespace Maperitive.Tasks.Rendering { }
