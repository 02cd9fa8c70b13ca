/*
 * Plain data holder pairing an integer Id with a string value.
 */
namespace ConnectorServiceContract
{
    public class SampleItem
    {
        public int Id { get; set; }

        public string StringValue { get; set; }
    }
}
