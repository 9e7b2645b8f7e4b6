/*
 * Holds two required whole numbers, Id and Type, neither nullable.
 */
namespace reWASDConfigJSON_3_0
{
    public class UserCommandElement
    {
        public long Id { get; set; }

        public long Type { get; set; }
    }
}
