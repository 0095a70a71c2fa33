public enum CharacterPose
{
    Stand,
    Crouch,
    Crawl
}
