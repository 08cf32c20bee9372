/*
 * Runs a content-directory Search on a media server and collects matches by requesting fixed-size
 * pages until the server's total is reached or a page comes back empty. SearchAsync packs its
 * parameters into an object array and starts a background thread. That thread's procedure unpacks
 * them, calls Search, and reports the list or the caught exception through
 * server.OnActionResponseReceived. The search time is logged only when Search finishes without an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DLNA.Controller.Server
{
    public static class SearchExtension
    {
        /// <summary>
        /// Search
        /// </summary>
        public static List<DLNA.Media.DlnaMedia> Search(
            this DMS server
            , string containerID
            , string searchCriteria
            , string filter
            , uint bundleSize
            , string sortCriteria
            )
        {

            List<DLNA.Media.DlnaMedia> mediaList = new List<DLNA.Media.DlnaMedia>();
            
            // bundleSize is unsigned, so this check only catches 0. In that case the empty list is
            // returned without contacting the server.
            if (bundleSize <= 0)
            {
                return mediaList;
            }

            DateTime startTime = DateTime.Now;

            uint countPerBrowse = bundleSize;

            uint beforeCount = 0;
            uint startingIndex = 0;

            int totalMediasCount = 0;

            try
            {
                // ブラウズ要求
                do
                {
                    beforeCount = (uint)mediaList.Count;

                    // 一定ブロックごとに分割してブラウズ
                    BrowseResponse response
                        = ContentDirectory.Search(
                         server
                        , containerID
                        , searchCriteria
                        , "*"
                        , startingIndex
                        , countPerBrowse
                        , sortCriteria);

                    totalMediasCount = response.TotalMatches;

                    // メディア情報を追加
                    mediaList.AddRange(response.MediaList);
                    // The index moves by the number of items that came back, so a short page does
                    // not skip ahead; with full blocks of 30 the requests start at 0, 30, 60
                    // and so on.
                    startingIndex += (uint)mediaList.Count - beforeCount;

                    Win32.LogMessage("SEARCH : " + startingIndex + " - " + server.FriendlyName + " - " + searchCriteria);

                } while (totalMediasCount > mediaList.Count && beforeCount < (uint)mediaList.Count);
            }
            catch (Exception ex)
            {
                // On failure, partial results are returned and the timing log is skipped; with
                // nothing collected, the exception is rethrown.
                if (mediaList.Count > 0)
                {
                    return mediaList;
                }
                throw ex;
            }
            Win32.LogMessage("[Search-Time] " + (DateTime.Now - startTime).TotalSeconds);
            return mediaList;
        }


        /// <summary>
        /// Returns true once the thread starts; results come only through OnActionResponseReceived.
        /// </summary>
        public static bool SearchAsync(
            this DMS server
            , string containerID
            , string searchCriteria
            , string filter
            , uint bundleSize
            , string sortCriteria
            )
        {

            Object[] args = new Object[] {
                server,
                containerID, 
                searchCriteria, 
                filter,
                bundleSize, 
                sortCriteria };

            Thread thread = new Thread(new ParameterizedThreadStart(SearchAsyncThreadProc));
            thread.IsBackground = true;
            thread.Name = "Search";
            thread.Start(args);

            return true;
        }

        private static void SearchAsyncThreadProc(object arg)
        {
            // 引数型チェック
            Object[] objs = arg as Object[];
            // If the argument is not an array, does not have six entries, or has no DMS first, the
            // thread ends without raising any event.
            if (objs == null) return;

            // 引数数チェック
            if (objs.Length != 6) return;

            // 第一引数型チェック
            if (!(objs[0] is DMS)) return;

            // 各引数取得
            DMS server = objs[0] as DMS;
            // Each remaining argument is read through ToString, so the text of the boxed value is
            // what is used.
            string containerID = objs[1].ToString();
            string searchCriteria = objs[2].ToString();
            string filter = objs[3].ToString();

            uint bundleSize = 30;
            // bundleSize is recovered by parsing the text of the boxed uint.
            uint.TryParse(objs[4].ToString(), out bundleSize);

            string sortCriteria = objs[5].ToString();

            // Search
            List<DLNA.Media.DlnaMedia> medias = new List<DLNA.Media.DlnaMedia>();
            
            Exception ex = null;
            try
            {
                // Search
                medias =  Search(server, containerID, searchCriteria, filter, bundleSize, sortCriteria);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                // 引数作成
                List<Argument> argumentList = new List<Argument>();
                argumentList.Add(new Argument("ContainerID",  Direction.In, containerID));
                argumentList.Add(new Argument("SearchCriteria",  Direction.In, searchCriteria));
                argumentList.Add(new Argument("Filter",  Direction.In, filter));
                // BundleSize is reported in the event as a string.
                argumentList.Add(new Argument("BundleSize",  Direction.In, bundleSize.ToString()));
                argumentList.Add(new Argument("SortCriteria",  Direction.In, sortCriteria));

                IAction action = new Action("Search", argumentList);

                // 通知イベント作成
                ActionResponseReceivedEventArgs e
                    = new ActionResponseReceivedEventArgs(
                        "Search"
                        , action
                        , string.Empty
                        , ex
                        , false
                        , medias);

                // イベント呼び出し
                server.OnActionResponseReceived(server, e);
            }
        }
    }
}
