/*
 * Social platforms a user may be linked to, with None as zero.
 */
using UnityEngine;


[MongoEnum]
public enum SocialPlatformType
{
    None,
    GameCenter,
    GooglePlayGameServices,
    Facebook
}
