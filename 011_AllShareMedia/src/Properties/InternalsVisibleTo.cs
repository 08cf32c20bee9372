using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AllShareMedia.Tests")]
