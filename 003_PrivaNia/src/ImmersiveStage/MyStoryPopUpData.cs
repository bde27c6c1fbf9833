/*
 * Asset, created from the editor's asset menu, that holds one placeholder text file per story
 * stage; the array starts with StoryData.StagesCount slots.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
    [CreateAssetMenu(fileName = "My Story Pop Up Data", menuName = "ScriptableObjects/My Story Pop Up")]
    public class MyStoryPopUpData : ScriptableObject
    {
        public TextAsset[] stagePlaceholderTexts = new TextAsset[StoryData.StagesCount]; // placeholder Texts
    }
}
