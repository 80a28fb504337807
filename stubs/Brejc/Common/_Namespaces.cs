// Stand-in for the missing Brejc.Common library: namespaces the code imports that hold no type it uses.
namespace Brejc.Common.Collections { }
namespace Brejc.Common.Updating { }
namespace Brejc.Common.Maps { }
namespace Brejc.Common.Logging { }
namespace Brejc.Common.Text { }
namespace Brejc.Common.Scripting { }
namespace Brejc.Common.IO { }
namespace Brejc.Common.Geometry { }
namespace Brejc.Exceptions { }
namespace Brejc.Drawing { }
