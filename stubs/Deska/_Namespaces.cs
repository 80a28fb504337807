// Stand-in for the missing Deska framework: namespaces the code imports that hold no type of their own.
namespace Deska.Desktop.Wizard { }
namespace Deska.Utils { }
namespace Deska.Texo.Path { }
namespace Deska.Texo.Elements { }
namespace Deska.Texo.FastColoredTextBox { }
namespace Deska.Gui.Theming { }
namespace Deska.Gui.Forms.Infrastructure { }
