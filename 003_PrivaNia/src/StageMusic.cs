/*
 * A stage object for music that adds nothing to StageObject.
 */
namespace PrivaNia
{
    public class StageMusic : StageObject<MusicContentData, MusicItemData>
    {

    }
}
