/*
 * A plain pair of a numeric ID and a display name.
 */
namespace Solmedex.Model
{
    public class StaticPickerModel
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
