/*
 * Orders media elements by rating, reversing the rating order when the direction is Ascending, and
 * settles ties by title and file size. Among equal ratings other than 1, items that can both play
 * and be edited are set apart from those that cannot before titles are compared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using AllShare;
using AllShare.Media;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.ContentsListViewModels;

namespace AllShareContents.View
{
  public class RatingSort : IComparer
  {
    public ListSortDirection direction;

    public RatingSort(ListSortDirection direction)
    {
      this.direction = direction;
    }

    public int Compare(object x, object y)
    {
      // These are direct casts: an argument that is not a MediaElementViewModel throws
      // InvalidCastException, and a null one throws on reading Rating.
      MediaElementViewModel sourceViewModel = (MediaElementViewModel)x;
      MediaElementViewModel targetViewModel = (MediaElementViewModel)y;

      int result = 0;

      result = sourceViewModel.Rating.CompareTo(targetViewModel.Rating);

      if (result == 0)
      {
        // Ties broken by title or size return directly, before the direction step, so they always
        // sort by ascending title whatever the direction.
        if (sourceViewModel.Rating == 1)
        {
          result = sourceViewModel.Title.CompareTo(targetViewModel.Title);
          if (result == 0)
          {
            return sourceViewModel.FileSize.CompareTo(targetViewModel.FileSize);
          }
          else
          {
            return result;
          }
        }


        // 같은 Type일 경우 정렬( 있을 경우 정렬, 없을 경우 정렬안함.)
        if ((sourceViewModel.CanPlay && sourceViewModel.IsEditable) == (targetViewModel.CanPlay && targetViewModel.IsEditable))
        {
          // Title
          result = sourceViewModel.Title.CompareTo(targetViewModel.Title);

          // Size
          if (result == 0)
          {
            return sourceViewModel.FileSize.CompareTo(targetViewModel.FileSize);
          }
          else
          {
            return result;
          }
        }
        else if (sourceViewModel.CanPlay && sourceViewModel.IsEditable)
        {
          result = 1;
        }
        else
        {
          result = -1;
        }
      }

      // Example: ratings 3 and 1 give a positive result, which Ascending negates, so the higher
      // rating comes first.
      if (this.direction != ListSortDirection.Ascending)
      {
        return result;
      }
      else
      {
        return -1 * result;
      }
    }
  }
}
