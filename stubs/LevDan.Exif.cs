// Stand-in for LevDan.Exif (not served here): a file's EXIF tags, read by the served MetadataExtractor.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace LevDan.Exif
{
    public class ExifTag
    {
        public int Id { get; internal set; }
        public string FieldName { get; internal set; }
        public string Description { get; internal set; }
        public string Value { get; internal set; }
    }

    /// <summary>
    /// Id is the tag's number, FieldName its name, Description MetadataExtractor's readable form
    /// of the value, and Value the value as stored.
    /// </summary>
    public class ExifTagCollection : IEnumerable<ExifTag>
    {
        private readonly List<ExifTag> tags;

        public ExifTagCollection(string fn)
        {
            tags = ImageMetadataReader.ReadMetadata(fn).OfType<ExifDirectoryBase>()
                .SelectMany(dir => dir.Tags.Select(tag => new ExifTag
                {
                    Id = tag.Type,
                    FieldName = tag.Name,
                    Description = tag.Description ?? "",
                    Value = dir.GetString(tag.Type) ?? ""
                }))
                .ToList();
        }

        public IEnumerator<ExifTag> GetEnumerator()
        {
            return tags.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
