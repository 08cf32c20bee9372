namespace DLNA.Media
{
    /// <summary>
    /// 演唱一首歌曲的艺术家
    ///  当多个艺术家一起演唱时，一个元素用于保存每个艺术家的信息，
    /// 而每一个艺术家的相应角色将在"role"属性中给出。
    /// </summary>
    public struct Artist
    {
        /// <summary>
        /// 扮演的角色
        /// </summary>
        public string Role;

        /// <summary>
        /// 艺术家的名字
        /// </summary>
        public string Name;

    }
}
