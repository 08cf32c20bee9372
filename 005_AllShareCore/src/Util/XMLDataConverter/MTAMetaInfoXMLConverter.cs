/*
 * Reads an XML chapter description from a path or URI and builds a list of ChapterItem objects,
 * one per ChapterSegment element. Each item pairs a thumbnail with the integer timePoint of its
 * segment. The thumbnail comes from base64 text in KeyFrame/InlineMedia, decoded as JPEG by
 * ToBitmapSource. Errors while loading or reading a segment are logged and make the result null,
 * but a bad image only leaves that item's thumbnail null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Xml.XPath;

using System.Windows;
using System.Windows.Media.Imaging;

using System.Xml.Linq;

namespace AllShareCore.Util.XMLDataConverter
{
    public class MTAMetaInfoXMLConverter
    {
        public MTAMetaInfoXMLConverter()
        {
        }

        public List<ChapterItem> LoadChapteringInfo(string MTAURL)
        {
            try
            {
                XElement root = XElement.Load(MTAURL);

                List<ChapterItem> ChapteringList = new List<ChapterItem>();

                // Descendants searches at any depth in document order, so the list keeps the order
                // the segments appear in the file.
                var pages = from page in root.Descendants("ChapterSegment")
                            select page;

                
                foreach (var item in pages)
                {
                    //keyframe 처리
                    XElement innerMedia = item.Element("KeyFrame").Element("InlineMedia");
                    System.Windows.Media.Imaging.BitmapSource thumbnailImg =null;

                    // Value joins all text inside InlineMedia; an empty element gives an empty
                    // string and a null thumbnail.
                    string tmpStr = innerMedia.Value;
                    if( !String.IsNullOrEmpty( tmpStr ))
                        thumbnailImg = ToBitmapSource(tmpStr);

                    // A missing element or timePoint attribute throws NullReferenceException, and
                    // non-numeric text makes ToInt64 throw; both drop every chapter read so far.
                    XElement mediatime = item.Element("MediaPosition").Element("MediaTime");
                    //timePoint 처리
                    Int64 progressVal = Convert.ToInt64( mediatime.Attribute("timePoint").Value );
                                      

                    ChapterItem chapItem = new ChapterItem(thumbnailImg, progressVal);

                    ChapteringList.Add(chapItem);
                }

                return ChapteringList;
            }
            catch (Exception e)
            {
                Common.Util.AllShareLogger.OutputDebugString("MTAMetaInfoXMLConverter.LoadChapteringInfo() :" +e.ToString() );
                // Callers get null rather than an empty list when loading fails.
                return null;
            }            
        }

        /// <summary>
        /// Returns the first JPEG frame of the decoded bytes, or null for empty input, invalid
        /// base64 or undecodable image data.
        /// </summary>
        BitmapSource ToBitmapSource(string base63Str)
        {
            try
            {
                if (!String.IsNullOrEmpty(base63Str))
                {
                    byte[] bytes = Convert.FromBase64String(base63Str);
                    MemoryStream wtf = new MemoryStream(bytes);
                    JpegBitmapDecoder decoder = new JpegBitmapDecoder(wtf, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    return decoder.Frames[0];
                }
            }
            catch
            {

            }

            return null;
        }

        string TryGetValue(XElement xElement)
        {
            //'xElement - '는 자식 엘리먼트가 존재하지 않을 경우 오류 발생
            //자식 엘리먼트 존재하지 않으면 NULL 리턴한다.
            if (xElement != null)
                return xElement.Value;
            return null;
        }
    }
}
