/*
 * Has no fields, so it is written as an empty JSON object.
 */
namespace reWASDConfigJSON_3_0
{
    public class Break
    {
    }
}
