/*
 * Receives events from the native player through _IDSCDMPlayerEvents and hands each one, with its
 * arguments unchanged, to the delegate stored for it. Code holding a sink assigns the public
 * delegate fields. An event whose field is still null is dropped without error.
 */
namespace QUADATO
{
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IDSCDMPlayerEvents_SinkHelper : _IDSCDMPlayerEvents
    {
        /// <summary>
        /// Public so that owning code can combine or remove handlers directly; null means no
        /// subscriber.
        /// </summary>
        public _IDSCDMPlayerEvents_PlayStateChangedEventHandler m_PlayStateChangedDelegate;
        public _IDSCDMPlayerEvents_PlayPositionChangedEventHandler m_PlayPositionChangedDelegate;
        public _IDSCDMPlayerEvents_PlayErrorEventHandler m_PlayErrorDelegate;
        public _IDSCDMPlayerEvents_FullScreenChangedEventHandler m_FullScreenChangedDelegate;
        /// <summary>
        /// Starts at 0, and this class neither reads nor changes it.
        /// </summary>
        public int m_dwCookie;

        public void PlayStateChanged(uint a)
        {
            if (this.m_PlayStateChangedDelegate != null)
            {
                this.m_PlayStateChangedDelegate(a);
                return;
            }
        }

        public void PlayPositionChanged(ulong a)
        {
            if (this.m_PlayPositionChangedDelegate != null)
            {
                this.m_PlayPositionChangedDelegate(a);
                return;
            }
        }

        public void PlayError(int a, string b, string c, uint d)
        {
            if (this.m_PlayErrorDelegate != null)
            {
                this.m_PlayErrorDelegate(a, b, c, d);
                return;
            }
        }

        public void FullScreenChanged(uint a)
        {
            if (this.m_FullScreenChangedDelegate != null)
            {
                this.m_FullScreenChangedDelegate(a);
                return;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a sink, which starts with no handlers
        /// and a zero cookie.
        /// </summary>
        internal _IDSCDMPlayerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_PlayStateChangedDelegate = null;
            this.m_PlayPositionChangedDelegate = null;
            this.m_PlayErrorDelegate = null;
            this.m_FullScreenChangedDelegate = null;
        }
    }
}
