/*
 * Filters media and folder models by case-insensitive substring matching of SearchText, either
 * into an observable list of view models or into per-group match counts. SearchText and
 * SearchCondition are shared state and must be set before any search runs. SearchCondition picks
 * the compared fields: "All", "Title", "Artis", "Album", "Genre" or "RecordedDate".
 * SearchContentsByCondition disposes the old media view models, clears the list, then hands off to
 * either the all-field or the single-field matcher. SearchInGroup builds no list and only rewrites
 * ContentCount on each group's model.
 */
using AllShareCore.Models;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace AllShareContents.ViewModel.ContentsListViewModels.Helper
{
    public class ContentsSearchHelper
    {
        /// <summary>
        /// Compared with case-sensitive Equals against the literal keys. A null value throws in the
        /// condition and group searches. An unrecognised value adds no candidate field, so nothing
        /// matches.
        /// </summary>
        public string SearchCondition
        {
            get;
            set;
        }
        /// <summary>
        /// Lowercased at every comparison. An empty string matches any element that has a non-empty
        /// candidate field, because Contains("") is true.
        /// </summary>
        public string SearchText
        {
            get;
            set;
        }

        /// <summary>
        /// Replaces the list with matching media items and then matching folders, so folders always
        /// come after media. For example, SearchText "Beat" matches the title "Beat It", because
        /// "beat it" contains "beat".
        /// </summary>
        public void SearchContentsByTitle(ObservableCollection<ObjectElementViewModel> contentsList, MediaElementListModel currentContents)
        {
            contentsList.Clear();
            foreach (MediaElementModel element in currentContents)
            {
                // A null SearchText throws here, because ToLower is called on it without
                // a null check. Items with a null Title are skipped.
                if (element.Title != null && element.Title.ToLower().Contains(SearchText.ToLower()))
                {
                    contentsList.Add(new MediaElementViewModel(element));
                }
            }

            // Folders come from the CurrentFolder of currentContents and are matched only on
            // FolderName.
            foreach (FolderElementModel model in currentContents.CurrentFolder)
            {
                if (model.FolderName.ToLower().Contains(SearchText.ToLower()))
                {
                    contentsList.Add(new ContainerElementViewModel(model));
                }
            }

        }

        public void SearchContentsByCondition(ObservableCollection<ObjectElementViewModel> contentsList, MediaElementListModel currentContents)
        {
            // Only the media view models are visited here; any ContainerElementViewModel left
            // in the list by a title search is skipped and simply cleared below.
            foreach (MediaElementViewModel element in contentsList.OfType<MediaElementViewModel>().ToList())
            {
                element.Dispose();
            }
            contentsList.Clear();

            // Only the exact key "All" takes the multi-field path. Every other value, including an
            // unknown one, goes to the single-field matcher.
            if (SearchCondition.Equals("All"))
            {
                SearchContentsByAllCondition(contentsList, currentContents);
            }
            else
            {
                SearchContentsBySearchCondition(contentsList, currentContents);
            }
        }

        /// <summary>
        /// For each element, collects at most one lowercased field chosen by SearchCondition, then
        /// adds a view model if that field contains the lowercased SearchText.
        /// </summary>
        private void SearchContentsBySearchCondition(ObservableCollection<ObjectElementViewModel> contentsList, MediaElementListModel currentContents)
        {
            foreach (MediaElementModel element in currentContents)
            {
                // Rebuilt for each element so that candidates from one element never affect the
                // next.
                ArrayList conditionList = new ArrayList();
                if (SearchCondition.Equals("Title"))
                {
                    if (!string.IsNullOrEmpty(element.Title))
                    {
                        conditionList.Add(element.Title.ToLower());
                    }
                }
                else if (SearchCondition.Equals("Artis"))
                {
                    if (!string.IsNullOrEmpty(element.Artist))
                    {
                        conditionList.Add(element.Artist.ToLower());
                    }
                }
                else if (SearchCondition.Equals("Album"))
                {
                    if (!string.IsNullOrEmpty(element.Album))
                    {
                        conditionList.Add(element.Album.ToLower());
                    }
                }
                else if (SearchCondition.Equals("Genre"))
                {
                    if (!string.IsNullOrEmpty(element.Genre))
                    {
                        conditionList.Add(element.Genre.ToLower());
                    }
                }
                else if (SearchCondition.Equals("RecordedDate"))
                {
                    // The date is compared in this fixed format and is not lowercased, so
                    // SearchText has to follow the same pattern to match, for example a leading
                    // part of the year.
                    if (!string.IsNullOrEmpty(element.RecordedDate.ToString("yyyy-MM-dd")))
                    {
                        conditionList.Add(element.RecordedDate.ToString("yyyy-MM-dd"));
                    }
                }

                foreach (string condition in conditionList)
                {
                    // The break after the first hit means each element is added at most once, even
                    // when several of its fields match.
                    if (!string.IsNullOrEmpty(condition) && condition.Contains(SearchText.ToLower()))
                    {
                        contentsList.Add(new MediaElementViewModel(element));
                        break;
                    }
                }

            }
        }


        /// <summary>
        /// Every element offers its title and formatted RecordedDate. Only AUDIO elements also
        /// offer artist, album and genre, so a video is never matched by those fields.
        /// </summary>
        private void SearchContentsByAllCondition(ObservableCollection<ObjectElementViewModel> contentsList, MediaElementListModel currentContents)
        {
            // Any exception is caught and written to the console. Elements added before the
            // failure stay in contentsList, so the caller may see partial results.
            try
            {
                foreach (MediaElementModel element in currentContents)
                {
                    ArrayList conditionList = new ArrayList();
                    if (!string.IsNullOrEmpty(element.Title))
                    {
                        conditionList.Add(element.Title.ToLower());
                    }
                    if (!string.IsNullOrEmpty(element.RecordedDate.ToString("yyyy-MM-dd")))
                    {
                        conditionList.Add(element.RecordedDate.ToString("yyyy-MM-dd"));
                    }
                    // For example, with SearchText "rock", an audio item with Genre "Rock"
                    // matches, but a non-audio item with the same Genre does not.
                    if (element.MediaElementType == AllShare.Media.MediaType.AUDIO)
                    {
                        if (!string.IsNullOrEmpty(element.Artist))
                        {
                            conditionList.Add(element.Artist.ToLower());
                        }
                        if (!string.IsNullOrEmpty(element.Album))
                        {
                            conditionList.Add(element.Album.ToLower());
                        }
                        if (!string.IsNullOrEmpty(element.Genre))
                        {
                            conditionList.Add(element.Genre.ToLower());
                        }
                    }
                    // Candidates are already lowercased, and the search text is lowercased to
                    // match. This makes the comparison case-insensitive on both sides.
                    foreach (string condition in conditionList)
                    {
                        if (!string.IsNullOrEmpty(condition) && condition.Contains(SearchText.ToLower()))
                        {
                            contentsList.Add(new MediaElementViewModel(element));
                            break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in Search:" + ex.ToString());
            }
        }


        /// <summary>
        /// Uses the same field rules as the "All" path and the single-field path, but records the
        /// number of matching elements in each group's ContentCount instead of adding view models.
        /// </summary>
        public void SearchInGroup(ObservableCollection<ObjectElementViewModel> GroupList, GroupElementViewModel[] currentContents)
        {
            foreach(GroupElementViewModel item in currentContents)
            {
               // The count is written straight onto the model behind each group view model.
               GroupElementModel GroupElement = item.GetModel;
               // The count is reset before counting so that repeated searches do not add to
               // earlier totals. For example, a group with three elements, two of which match,
               // ends with ContentCount 2.
               GroupElement.ContentCount = 0;

               foreach (MediaElementModel element in GroupElement.ContentsInGroup)
               {
                ArrayList conditionList = new ArrayList();

                   // Same case-sensitive key check as in SearchContentsByCondition. A null
                   // SearchCondition throws here on the first element.
                   if (SearchCondition.Equals("All"))
                   {
                       if (!string.IsNullOrEmpty(element.Title))
                       {
                           conditionList.Add(element.Title.ToLower());
                       }

                       if (!string.IsNullOrEmpty(element.RecordedDate.ToString("yyyy-MM-dd")))
                       {
                           conditionList.Add(element.RecordedDate.ToString("yyyy-MM-dd"));
                       }
                       if (element.MediaElementType == AllShare.Media.MediaType.AUDIO)
                       {
                           if (!string.IsNullOrEmpty(element.Artist))
                           {
                               conditionList.Add(element.Artist.ToLower());
                           }
                           if (!string.IsNullOrEmpty(element.Album))
                           {
                               conditionList.Add(element.Album.ToLower());
                           }
                           if (!string.IsNullOrEmpty(element.Genre))
                           {
                               conditionList.Add(element.Genre.ToLower());
                           }
                       }
                   }
                else if (SearchCondition.Equals("Title"))
                {
                    if (!string.IsNullOrEmpty(element.Title))
                    {
                        conditionList.Add(element.Title.ToLower());
                    }
                }
                else if (SearchCondition.Equals("Artis"))
                {
                    if (!string.IsNullOrEmpty(element.Artist))
                    {
                        conditionList.Add(element.Artist.ToLower());
                    }
                }
                else if (SearchCondition.Equals("Album"))
                {
                    if (!string.IsNullOrEmpty(element.Album))
                    {
                        conditionList.Add(element.Album.ToLower());
                    }
                }
                else if (SearchCondition.Equals("Genre"))
                {
                    if (!string.IsNullOrEmpty(element.Genre))
                    {
                        conditionList.Add(element.Genre.ToLower());
                    }
                }
                else if (SearchCondition.Equals("RecordedDate"))
                {
                    if (!string.IsNullOrEmpty(element.RecordedDate.ToString("yyyy-MM-dd")))
                    {
                        conditionList.Add(element.RecordedDate.ToString("yyyy-MM-dd"));
                    }
                }

                

                    foreach (string condition in conditionList)
                    {
                        // Uses the same substring test as the list searches. An empty SearchText
                        // counts every element that has a non-empty candidate field.
                        if (!string.IsNullOrEmpty(condition) && condition.Contains(SearchText.ToLower()))
                        {
                            // The break limits the increment to one per element, so ContentCount
                            // never exceeds the number of elements in ContentsInGroup.
                            GroupElement.ContentCount++;
                            break;
                        }
                    }

                }
            }

        }


}
}
