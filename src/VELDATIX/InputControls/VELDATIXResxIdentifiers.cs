namespace VELDATIX.InputControls
{
    /// <summary>
    /// The names of LayoutCreator's commands.
    /// </summary>
    internal static class VELDATIXResxIdentifiers
    {
        public const string NewCommand = "NewCommand";
        public const string OpenCommand = "OpenCommand";
        public const string SaveCommand = "SaveCommand";
        public const string SaveAsCommand = "SaveAsCommand";
        public const string AddCommand = "AddCommand";
        public const string DeleteCommand = "DeleteCommand";
        public const string ClearCommand = "ClearCommand";
        public const string DefaultLayoutCommand = "DefaultLayoutCommand";
    }
}
