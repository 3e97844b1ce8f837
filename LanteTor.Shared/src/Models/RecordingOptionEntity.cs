/*
 * Pairs a recording method with its display name; ToString returns that name, falling back to the
 * type name when it is null.
 */
using LanteTor.Shared.Enums;

namespace LanteTor.Shared.Models
{
    public class RecordingOptionEntity
    {
        public RecordingMethods RecordingOption { get; set; }
        public string Name { get; set; }

        public RecordingOptionEntity(RecordingMethods option, string name)
        {
            this.RecordingOption = option;
            this.Name = name;
        }

        public override string ToString()
        {
            return Name ?? base.ToString();
        }
    }
}
