/*
 * Holds only a whole-number Id, required rather than nullable.
 */
namespace reWASDConfigJSON_3_0
{
    public class UserCommand
    {
        public long Id { get; set; }
    }
}
