/*
 * Defines integer enums for gender and visibility; the gender values are explicit and
 * non-contiguous, so only those exact numbers map to named members.
 */
namespace atlas.OnlineFramework
{
    public enum GENDER
    {
        UNSPECIFIED = 0,
        DECLINED = 214607,
        MALE = 212301,
        FEMALE = 212302
    }
    public enum Visibility
    {
        VISIBILITY_PRIVATE = 0,
        VISIBILITY_PUBLIC_READ = 1,
        VISIBILITY_PUBLIC_WRITE = 2,
        VISIBILITY_RESTRICTED = 3,
        VISIBILITY_NONE = 4
    }
}
