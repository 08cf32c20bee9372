/*
 * Fetches content-directory listings from a media server, either for one object in fixed-size
 * pages or for the whole library. Browse and SendMessageRecursive page through
 * ContentDirectory.Browse in blocks of BundleSize. BrowseAll chooses between a server-side Search
 * from root container "0" and a recursive walk that descends into every container. The Async
 * variants run the blocking calls on a background thread and report the list, or the caught
 * exception, through server.OnActionResponseReceived, so callers must listen for that event rather
 * than rely on the returned bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DLNA.Controller.Server
{
    public static class BrowseExtension
    {

        /// <summary>
        /// Returns true as soon as the thread is started; the outcome arrives later through
        /// OnActionResponseReceived. The arguments are boxed into an array in the exact order the
        /// launcher unpacks them by index.
        /// </summary>
        public static bool BrowseAysnc(
            this DMS server, 
            string objectID,
            BrowseFlag browseFlag,
            string filter,
            string sortCriteria
            )
        {
            Object[] args = new Object[] {
                server, 
                objectID,  
                browseFlag, 
                filter,
                sortCriteria };

            Thread thread = new Thread(new ParameterizedThreadStart(BrowseAsyncLauncher));
            // A background thread does not keep the process alive, so a browse still running at
            // exit is abandoned.
            thread.IsBackground = true;
            thread.Name = "InvokeAction";
            thread.Start(args);

            return true;
        }

        /// <summary>
        /// Both fields are shared by every caller. ServiceID selects the service used by BrowseAll,
        /// and BundleSize is the page size for Browse, the recursive walk and the Search issued by
        /// BrowseAll.
        /// </summary>
        private static ServiceIdName ServiceID = ServiceIdName.csds;
        private static uint BundleSize = 30;

        /// <summary>
        /// Returns silently, raising no event, when the array does not have five entries or the
        /// first entry is not a DMS.
        /// </summary>
        private static void BrowseAsyncLauncher(object arg)
        {
            // 渡されたスレッド型チェック
            Object[] objs = (Object[])arg;

            // 引数数チェック
            if (objs.Length != 5) return;

            // 第一引数型チェック
            if (!(objs[0] is DMS)) return;

            DMS server = objs[0] as DMS;

            // Browse
            List<DLNA.Media.DlnaMedia> medias = new List<DLNA.Media.DlnaMedia>();
            
            // Any failure from Browse is kept and handed to the event instead of escaping the
            // thread. In that case medias stays the empty list created above.
            Exception ex = null;
            try
            {
                // Browse
                medias = server.Browse((string)objs[1], (BrowseFlag)objs[2], (string)objs[3], (string)objs[4]);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                // 引数作成
                List<Argument> argumentList = new List<Argument>();
                // The event describes the request as a single Browse with StartingIndex and
                // RequestedCount of 0, even though Browse issued paged requests.
                argumentList.Add(new Argument("ObjectID", Direction.In, (string)objs[1]));
                argumentList.Add(new Argument("BrowseFlag", Direction.In, (BrowseFlag)objs[2]));
                argumentList.Add(new Argument("Filter", Direction.In, (string)objs[3]));
                argumentList.Add(new Argument("StartingIndex", Direction.In, 0));
                argumentList.Add(new Argument("RequestedCount", Direction.In, 0));
                argumentList.Add(new Argument("SortCriteria", Direction.In, (string)objs[4]));
                IAction action = new Action("Browse", argumentList);

                // 通知イベント作成
                ActionResponseReceivedEventArgs e
                    = new ActionResponseReceivedEventArgs(
                        "Browse"
                        , action
                        , string.Empty
                        , ex
                        , false
                        , medias);

                // イベント呼び出し
                server.OnActionResponseReceived(server, e);
            }
        }

        /// <summary>
        /// 指定されたオブジェクトのBrowseを行う
        /// </summary>
        public static List<DLNA.Media.DlnaMedia> Browse(
            this DMS server,
            string objectID, 
            BrowseFlag browseFlag, 
            string filter,
            string sortCriteria
            )
        {
            List<DLNA.Media.DlnaMedia> mediaList = new List<DLNA.Media.DlnaMedia>();

            // Pages of BundleSize items are requested, starting at index 0.
            uint countPerBrowse = BundleSize;

            uint beforeCount = 0;
            uint startingIndex = 0;

            int totalMediasCount = 0;

            // The loop runs while the server reports more matches than have been collected and the
            // last page added at least one item, so an empty page ends it even if TotalMatches is
            // larger. With TotalMatches 65 and pages of 30, requests start at 0, 30 and 60, and
            // the loop stops after the third page, when 65 items are held.
            try
            {
                // ブラウズ要求
                do
                {
                    beforeCount = (uint)mediaList.Count;

                    // 一定ブロックごとに分割してブラウズ
                    BrowseResponse response = ContentDirectory.Browse(server, objectID, browseFlag, filter, startingIndex, countPerBrowse, sortCriteria);

                    totalMediasCount = response.TotalMatches;

                    // メディア情報を追加
                    mediaList.AddRange(response.MediaList);
                    // The index moves by the number of items actually returned so far.
                    startingIndex = (uint)mediaList.Count;

                    Win32.LogMessage("BROWSE : " + startingIndex + " - " + server.FriendlyName + " - " + objectID);

                } while (totalMediasCount > mediaList.Count && beforeCount < (uint)mediaList.Count);
            }
            catch (Exception ex)
            {
                // A failure after some pages succeeded returns the partial list instead of
                // throwing. A failure on the first page is rethrown.
                if (mediaList.Count > 0)
                {
                    return mediaList;
                }
                throw ex;
            }
            return mediaList;
        }

        /// <summary>
        /// サーバ内すべてのメディアを取得する
        /// </summary>
        public static bool BrowseAllAsync(this DMS server)
        {
            // Passes the DMS itself as the thread argument, not an array; BrowseAllAsyncLauncher
            // checks for that type.
            Thread thread = new Thread(new ParameterizedThreadStart(BrowseAllAsyncLauncher));
            thread.IsBackground = true;
            thread.Name = "BrowseAllLauncher";
            thread.Start(server);
            return true;
        }

        /// <summary>
        /// サーバ内すべてのメディアを取得する
        /// </summary>
        public static List<DLNA.Media.DlnaMedia> BrowseAll(this DMS server)
        {
            // The service selected by ServiceID is used, and its ActionInfo decides whether Search
            // is used.
            IService service = server[ServiceID];
            List<DLNA.Media.DlnaMedia> mediaEntries = new List<DLNA.Media.DlnaMedia>();

            // Searchに対応している場合はSearchで探索する
            if (service.ActionInfo.Support("Search"))
            {
                Action capabilities = ContentDirectory.GetSearchCapabilities(server);

                // When the capabilities call returns null or no arguments, nothing is searched and
                // the empty list is returned.
                if (capabilities != null && capabilities.ArgumentList.Count > 0)
                {
                    bool useRefID = false;
                    // If any returned argument value contains refID, the criteria also exclude
                    // items that have a refID attribute.
                    foreach (Argument arg in capabilities.ArgumentList)
                    {
                        if (arg.Value.Contains("refID"))
                        {
                            useRefID = true;
                        }
                    }

                    string criteria = string.Empty;
                    if (useRefID)
                    {
                        criteria = "upnp:class derivedfrom \"object.item\" and @refID exists false";
                    }
                    else
                    {
                        criteria = "upnp:class derivedfrom \"object.item\"";
                    }

                    // Searches from root container "0" with filter "*", BundleSize items per page
                    // and no sort order.
                    mediaEntries = server.Search("0", criteria, "*", BundleSize, string.Empty);

                }
            }
            // Searchに対応していない場合はBrowseで探索する
            else
            {
                // Without Search support, the whole tree is walked from root "0", with the control
                // URL passed in both trailing parameters.
                mediaEntries = SendMessageRecursive(server, "0", 0, 0, service.ControlURL, service.ControlURL);
            }

            return mediaEntries;
            
        }

        /// <summary>
        /// Follows the same pattern as BrowseAsyncLauncher: a non-DMS argument ends the thread
        /// without an event, and the event carries a BrowseAll action with no arguments.
        /// </summary>
        private static void BrowseAllAsyncLauncher(object arg)
        {
            // 渡されたスレッド型チェック
            if (!(arg is DMS)) return;

            DMS server = arg as DMS;

            // Browse
            List<DLNA.Media.DlnaMedia> medias = new List<DLNA.Media.DlnaMedia>();
          

            Exception ex = null;
            try
            {
                // Browse
                medias = server.BrowseAll();
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                // 引数作成
                List<Argument> argumentList = new List<Argument>();
                IAction action = new Action("BrowseAll", argumentList);

                // 通知イベント作成
                ActionResponseReceivedEventArgs e  
                    = new ActionResponseReceivedEventArgs(
                        "BrowseAll"
                        , action
                        , string.Empty
                        , ex
                        , false
                        , medias);

                // イベント呼び出し
                server.OnActionResponseReceived(server, e);
            }
        }
        /// <summary>
        /// Pages through the direct children of objectID and recurses into each child that is a
        /// container. The result is a flat list of non-container entries in depth-first order, and
        /// containers themselves are not included. Recursion depth equals the nesting depth of
        /// containers on the server.
        /// </summary>
        private static List<DLNA.Media.DlnaMedia> SendMessageRecursive(DMS server, string objectID, int startingIndex, int requestedCount, string controlURL, string serviceName)
        {
            Console.WriteLine("[Browse]" + objectID);

            List<DLNA.Media.DlnaMedia> containerList = new List<DLNA.Media.DlnaMedia>();
            List<DLNA.Media.DlnaMedia> mediaList = new List<DLNA.Media.DlnaMedia>();

            uint countPerBrowse = BundleSize;

            uint beforeCount = 0;
            uint startingIndex2 = 0;

            try
            {
                // ブラウズ要求
                do
                {
                    // Unlike Browse, this loop ignores TotalMatches and stops only when a request
                    // adds no items, so it always ends with a request that returns an empty page
                    // or fails.
                    beforeCount = (uint)mediaList.Count;

                    // 一定ブロックごとに分割してブラウズ
                    BrowseResponse response = ContentDirectory.Browse(
                        server, 
                        objectID, 
                        BrowseFlag.BrowseDirectChildren, 
                      "*", 
                      startingIndex2, 
                      countPerBrowse, 
                      string.Empty);

                    // メディア情報を追加
                    mediaList.AddRange(response.MediaList);
                    startingIndex2 = (uint)mediaList.Count;

                    Win32.LogMessage("BROWSE : " + startingIndex2 + " - " + server.FriendlyName + " - " + objectID);

                } while (beforeCount < (uint)mediaList.Count);
            }
            catch (Exception ex)
            {
                // A failure after items were collected is swallowed, and the walk continues with
                // those items. Only a failure before any item arrives is rethrown, which also
                // aborts every enclosing recursive call.
                if (mediaList.Count <= 0)
                {
                    throw ex;
                }
            }

            foreach (DLNA.Media.DlnaMedia mediaEntry in mediaList)
            {
                if (mediaEntry.Type == DLNA.Media.ObjectType.Container)
                {
                    containerList.AddRange(SendMessageRecursive(server, mediaEntry.ObjectId, startingIndex, requestedCount, controlURL, serviceName));
                }
                else
                {
                    containerList.Add(mediaEntry);
                }
            }

            return containerList;
        }
    }
}
