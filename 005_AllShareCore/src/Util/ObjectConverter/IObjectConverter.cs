using System;
using System.Xml.Serialization;

namespace AllShareCore.Util.ObjectConverter
{
    /// <summary>
    /// Implementations are disposable, so callers should dispose them after loading or saving.
    /// </summary>
    public interface IObjectConverter : IDisposable
    {
        /// <summary>
        /// 파일로 부터 data를 Load하여 Player에 넣는 함수
        /// </summary>
        /// <param name="_FileName">파일명</param>
        /// <returns>Object node</returns>
        object FileToObject(string _FileName);

        /// <summary>
        /// Object 객체를 Xml파일로 저장
        /// </summary>
        /// <param name="player">Player</param>
        /// <param name="_FileName">파일명</param>
        /// <returns>저장유무</returns>
        bool ObjectToFile(object player, string _FileName);
    }
}
