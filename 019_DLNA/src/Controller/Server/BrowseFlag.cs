namespace DLNA.Controller.Server
{
    /// <summary>
    /// Values for the Browse action's BrowseFlag argument.
    /// </summary>
    public enum BrowseFlag
    {
        /// <summary>
        /// 返回目录的metadata
        /// </summary>
        BrowseMetadata,

        /// <summary>
        /// 返回目录的直接子节点
        /// </summary>
        BrowseDirectChildren,

        BROWSE_DIRECT_CHILDREN = BrowseDirectChildren
    }
}
