namespace DLNA.Media
{
    /// <summary>
    /// 对象类型
    /// </summary>
    public enum ObjectType
    {
        // 目录
        Container = 0,

        // 图片
        Image = 1,

        // 视频
        Video = 2,

        // 音乐
        Audio = 3,

        // 文本
        Text = 4,

        // 未知
        Unknown = 5,

        // Names used by the DIDL-Lite parser and the main program for the same kinds
        AudioItem = Audio,
        ImageItem = Image,
        VideoItem = Video,
        TextItem = Text,
        MediaServerObject = Container,
        NotDefined = Unknown,

        // Spellings of the main program and its library database
        FOLDER = Container,
        IMAGE = Image,
        VIDEO = Video,
        AUDIO = Audio,
    }
}
