/*
 * Holds one title; SelectFields puts the lookup table's column names in it.
 */
namespace SecretariatModel
{
    public class LovModel
    {
        public string LovTitle { get; set; }
    }
}
