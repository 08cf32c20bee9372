/*
 * Compares two list items for sorting. A pair of media elements is ranked first by where each
 * one's media type falls relative to the type given at construction, with ties broken by title and
 * then file size. A pair of containers goes by title and size alone. Mixed pairs follow fixed
 * rules that put containers ahead of media, and a dummy on the left always ranks after its
 * partner. Each side's rank is written into public fields during Compare, so one instance keeps
 * the last ranks between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AllShare;
using AllShare.Media;
using AllShareContents.ViewModel;
using AllShareContents.ViewModel.ContentsListViewModels;

namespace AllShareContents.View
{
  /// <summary>
  /// Orders media so the list's own media type comes first, then the others, then
  /// by title and size.
  /// </summary>
  public class CustomSort : System.Collections.IComparer
  {
    /// <summary>
    /// The type picks which of the three rank tables below is used; any other value runs no table,
    /// so the ranks left by the previous call are compared.
    /// </summary>
    public CustomSort(MediaType type)
    {
      this.type = type;
    }

    // MediaType 에 따른 정렬 순서.
    // image, video, music, ect(playlist). 
    public int Compare(object x, object y)
    {
      // ContentsListViewModelElementViewModel Compare.
      if (x is MediaElementViewModel && y is MediaElementViewModel)
      {
        // A null argument fails the is-checks above and falls through to the final branch, which
        // returns -1.
        MediaElementViewModel sourceViewModel = (MediaElementViewModel)x;
        MediaElementViewModel targetViewModel = (MediaElementViewModel)y;

        // MediaType SortIndex
        if (this.type == MediaType.IMAGE)
        {
          // Image lists rank image 1, video 2, audio 3.
          switch (sourceViewModel.MediaElementType)
          {
            case MediaType.IMAGE:
              this.sourceSortIndex = 1;
              break;

            case MediaType.VIDEO:
              this.sourceSortIndex = 2;
              break;

            case MediaType.AUDIO:
              this.sourceSortIndex = 3;
              break;
          }

          // A media type other than image, video or audio matches no case, so the index keeps
          // whatever an earlier call stored.
          switch (targetViewModel.MediaElementType)
          {
            case MediaType.IMAGE:
              this.targetSortIndex = 1;
              break;

            case MediaType.VIDEO:
              this.targetSortIndex = 2;
              break;

            case MediaType.AUDIO:
              this.targetSortIndex = 3;
              break;
          }
        }
        else if (this.type == MediaType.AUDIO)
        {
          // Audio lists rank audio 1, image 2, video 3.
          switch (sourceViewModel.MediaElementType)
          {
            case MediaType.IMAGE:
              this.sourceSortIndex = 2;
              break;

            case MediaType.VIDEO:
              this.sourceSortIndex = 3;
              break;

            case MediaType.AUDIO:
              this.sourceSortIndex = 1;
              break;
          }

          switch (targetViewModel.MediaElementType)
          {
            case MediaType.IMAGE:
              this.targetSortIndex = 2;
              break;

            case MediaType.VIDEO:
              this.targetSortIndex = 3;
              break;

            case MediaType.AUDIO:
              this.targetSortIndex = 1;
              break;
          }
        }
        else if (this.type == MediaType.VIDEO)
        {
          // Video lists rank video 1, audio 2, image 3.
          switch (sourceViewModel.MediaElementType)
          {
            case MediaType.IMAGE:
              this.sourceSortIndex = 3;
              break;

            case MediaType.VIDEO:
              this.sourceSortIndex = 1;
              break;

            case MediaType.AUDIO:
              this.sourceSortIndex = 2;
              break;
          }

          switch (targetViewModel.MediaElementType)
          {
            case MediaType.IMAGE:
              this.targetSortIndex = 3;
              break;

            case MediaType.VIDEO:
              this.targetSortIndex = 1;
              break;

            case MediaType.AUDIO:
              this.targetSortIndex = 2;
              break;
          }
        }

        // Example in an image list: x is a video and gets 2, y is an image and gets 1, so
        // 2.CompareTo(1) is positive and the video sorts after the image.
        if (this.sourceSortIndex == this.targetSortIndex)
        {
          // Sort index가 같을 경우

          // Title
          this.sourceSortIndex = sourceViewModel.Title.CompareTo(targetViewModel.Title);

          // Size
          if (this.sourceSortIndex == 0)
          {
            // The title comparison result is held in sourceSortIndex; only when titles are equal
            // does FileSize decide, and equal sizes give 0.
            return sourceViewModel.FileSize.CompareTo(targetViewModel.FileSize);
          }
          else
          {
            return this.sourceSortIndex;
          }
        }
        else
        {
          // Sort index가 다를 경우
          return this.sourceSortIndex.CompareTo(this.targetSortIndex);
        }
      }
      else if (x is DummyElementViewModel)
      {
        // DummyViewModel Compare
        // Dummy는 항상 뒤로.
        return 1;
      }
      else if (x is ContainerElementViewModel && y is ContainerElementViewModel)
      {
        // ContainerElementViewModel Compare
        ContainerElementViewModel sourceViewModel = (ContainerElementViewModel)x;
        ContainerElementViewModel targetViewModel = (ContainerElementViewModel)y;

        // Title
        this.sourceSortIndex = sourceViewModel.Title.CompareTo(targetViewModel.Title);

        // Containers carry no media type here, so only title and then file size order them.
        if (this.sourceSortIndex == 0)
        {
          // Size
          return sourceViewModel.FileSize.CompareTo(targetViewModel.FileSize);
        }
        else
        {
          return this.sourceSortIndex;
        }
      }
      else if (x is MediaElementViewModel && y is ContainerElementViewModel)
      {
        // Containers sort before media.
        return 1;
      }
      else
      {
        // Any other pair not covered above, including a dummy on the right, sorts x first.
        return -1;
      }
    }

    /// <summary>
    /// Being public, it can be reassigned after construction, which switches the rank table for
    /// later comparisons.
    /// </summary>
    public MediaType type;
    /// <summary>
    /// Scratch values rewritten on every media comparison; sourceSortIndex also holds the title
    /// comparison result in the tie paths.
    /// </summary>
    public int sourceSortIndex;
    public int targetSortIndex;
  }
}
