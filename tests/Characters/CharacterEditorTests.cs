/*
 * Drives the character editor through its buttons, colour toggles and item menus as a person
 * would, then checks what the previewed rig shows, which sounds played and what the saved story
 * holds. Most tests start from the character slots, open a slot's editor, pick a body type and
 * work through its screens. Host.RunFrames, Person.WaitFor and Person.WaitUntil let frames pass so
 * the views can load, preview and save before anything is checked. Private view members are
 * reached by field name through Host.Get, so renaming those fields breaks these tests. The last
 * test checks ExpressionsProbabilities on its own, seeding Random so its draws repeat.
 */
using System.IO;
using System.Linq;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace PrivaNia.Tests.Characters
{
    public class CharacterEditorTests : CharacterTest
    {
        /// <summary>
        /// The category enum is cast to a button index, so the buttons in categoryButtonGroup must
        /// be in the enum's order.
        /// </summary>
        private static void Show(HumanoidCharacterEditor humanoid, HumanoidEditorCategory category) => PickCategory(humanoid, "categoryButtonGroup", (int)category);

        /// <summary>
        /// colour is an index into colorToggles, not a colour value. The click goes through
        /// OnPointerClick, so an inactive or non-interactable toggle ignores it.
        /// </summary>
        private static void PickColour(HumanoidCharacterEditor humanoid, int colour)
            => ((Toggle[])Host.Get(Host.Get(humanoid, "colorSelector"), "colorToggles"))[colour].OnPointerClick(new PointerEventData(EventSystem.current));

        /// <summary>
        /// Keeps only clips whose names start with "sonido_", in the order they played. The list is
        /// rebuilt on every read, so a count taken earlier can be compared with a later one.
        /// </summary>
        private static System.Collections.Generic.List<AudioClip> Sounds => AudioSource.PlayedClips.Where(clip => clip.name.StartsWith("sonido_")).ToList();

        [Fact]
        public void AHumanoidIsPickedPartByPartTintedAndRandomizedAndSavedWithItsCapturesThenUpdated()
        {
            var slots = AtCharacterSlots();
            var editor = Open(slots, 0);
            Pick(editor, BodyType.Adult);
            Assert.True(Shows(editor, CharacterEditorScreen.HumanoidEditor));
            Person.Click(Return(editor));
            Confirm();
            // Going back is waited for, not checked at once, because the editor changes screen
            // only after frames pass.
            Assert.True(Person.WaitUntil(() => Shows(editor, CharacterEditorScreen.BodyType)));
            Person.Click(((Button[])Host.Get(editor, "newItemButtons"))[0]);
            // Single also proves that only one URL was opened.
            Assert.Equal("http://www.storycontest.example/concurso", Application.OpenedUrls.Single());

            Pick(editor, BodyType.Adult);
            Assert.True(Previews(editor));
            var humanoid = (HumanoidCharacterEditor)Host.Get(editor, "humanoidCharacterEditor");
            var previewer = (CharacterPreviewer)Host.Get(editor, "humanoidPreviewer");
            var menu = (ItemSelectorMenu)Host.Get(humanoid, "itemSelectorMenu");
            Person.Click(editor, "randomHumanoidButton");
            // Three frames let the random set-up reach the previewer before the rig is read.
            Host.RunFrames(3);
            var setUps = humanoid.SetUpsPerCategory;
            var rig = (CharacterBody)Host.Get(previewer, "currentlyLoadedBody");
            var randomFace = Content.Items<CharacterFaceItemData>(BodyType.Adult).Single(f => f.id == setUps[(int)HumanoidEditorCategory.Face].itemId);
            var randomExpression = Content.Items<CharacterExpressionItemData>().Single(e => e.id == setUps[(int)HumanoidEditorCategory.Expression].itemId);
            // The expression's id doubles as the index into the face's facialExpressions, as with
            // Sad below.
            Assert.Same(Content.ContentOf<CharacterFaceContentData>(randomFace).facialExpressions[randomExpression.id], rig.Face.sprite);

            var (face, head, body) = (Content.Items<CharacterFaceItemData>(BodyType.Adult)[1], Content.Items<CharacterHeadItemData>(BodyType.Adult)[1], Content.Items<CharacterBodyItemData>(BodyType.Adult)[1]);
            // Index 3 in skinColors is expected to be the colour that colour toggle 3 applies.
            var skin = ((CharacterColors)Host.Get(previewer, "skinColors")).colors[3];
            Show(humanoid, HumanoidEditorCategory.Skin);
            PickColour(humanoid, 3);
            Show(humanoid, HumanoidEditorCategory.Body);
            PickItem(menu, 1);
            Show(humanoid, HumanoidEditorCategory.Face);
            PickItem(menu, 1);
            Show(humanoid, HumanoidEditorCategory.Head);
            PickItem(menu, 1);
            PickColour(humanoid, 2);
            // The hair colour is read back from the head's set-up, because the test has no direct
            // list of hair colours.
            var hair = humanoid.SetUpsPerCategory[(int)HumanoidEditorCategory.Head].itemColor.Value;
            Show(humanoid, HumanoidEditorCategory.Expression);
            PickItem(menu, (int)CharacterExpression.Sad);

            // The rig is read again because the body loaded before the picks may no longer be the
            // one shown.
            rig = (CharacterBody)Host.Get(previewer, "currentlyLoadedBody");
            // Only a prefix is compared, so the rig's name may carry more after the item's name.
            Assert.StartsWith(body.name, rig.name);
            Assert.Same(Content.ContentOf<CharacterHeadContentData>(head).sprite, rig.Head.sprite);
            Assert.Same(Content.ContentOf<CharacterFaceContentData>(face).facialExpressions[(int)CharacterExpression.Sad], rig.Face.sprite);
            Assert.Equal((skin, hair), (rig.TorsoParts[0].material.GetColor("_SkinTint"), rig.Head.material.GetColor("_HairTint")));

            Assert.True(Saves(editor, "saveHumanoidButton"));
            Person.Click(editor, "saveHumanoidButton");
            slots = Person.WaitFor<AddCharacterView>();
            var saved = SavedStory.story_characters.Single();
            // Content ids are mapped through DatabaseId and compared in head, face, body and
            // expression order.
            Assert.Equal(new[] { head.id, face.id, body.id, (int)CharacterExpression.Sad }.Select(Content.DatabaseId),
                new[] { saved.character_head.id, saved.character_face.id, saved.character_body.id, saved.character_expression.id });
            Assert.Equal(("#" + ColorUtility.ToHtmlStringRGB(skin), "#" + ColorUtility.ToHtmlStringRGB(hair)), (saved.skin_color, saved.hair_color));
            var thumbnail = Characters.addedCharacters[0].thumbnailSprite.texture;
            // thumb_url holds the full-body picture and icon_url holds the thumbnail, and the
            // thumbnail is the shorter of the two.
            Assert.Equal(Characters.addedCharacters[0].fullBodySprite.texture.EncodeToPNG(), File.ReadAllBytes(saved.thumb_url));
            Assert.Equal(thumbnail.EncodeToPNG(), File.ReadAllBytes(saved.icon_url));
            Assert.True(thumbnail.height < Characters.addedCharacters[0].fullBodySprite.texture.height);

            // Opening with editCharacterButton edits the saved character. Saving it again must
            // keep its id and change only the face.
            editor = Open(slots, 0, "editCharacterButton");
            Assert.True(Previews(editor));
            humanoid = (HumanoidCharacterEditor)Host.Get(editor, "humanoidCharacterEditor");
            Show(humanoid, HumanoidEditorCategory.Face);
            PickItem((ItemSelectorMenu)Host.Get(humanoid, "itemSelectorMenu"), 0);
            Person.Click(editor, "saveHumanoidButton");
            Person.WaitFor<AddCharacterView>();
            var updated = SavedStory.story_characters.Single();
            Assert.Equal((saved.id, Content.DatabaseId(Content.Items<CharacterFaceItemData>(BodyType.Adult)[0].id), saved.character_head.id),
                (updated.id, updated.character_face.id, updated.character_head.id));
        }

        [Fact]
        public void AnObjectIsPickedByCategoryOrAtRandomWithItsSoundAndSavedWithItsPicture()
        {
            var slots = AtCharacterSlots();
            var editor = Open(slots, 3);
            // Returning before a body type is picked needs no Confirm, unlike the return after a
            // pick in the first test.
            Person.Click(Return(editor));
            editor = Open(Person.WaitFor<AddCharacterView>(), 3);
            Pick(editor, BodyType.Abstract);
            Assert.True(Shows(editor, CharacterEditorScreen.ObjectEditor));
            Host.RunFrames(5);

            // A random category may have no objects: the person rolls again until one shows.
            var name = (TMP_Text)Host.Get(editor, "objectNameText");
            int played = Sounds.Count;
            // The loop stops as soon as a new sound plays. After 100 rolls without one, the checks
            // below fail instead of the loop running on.
            for (int roll = 0; roll < 100 && Sounds.Count == played; roll++)
            {
                Person.Click(editor, "randomObjectButton");
                Host.RunFrames(3);
            }
            // Single finds the object by its shown name, so element names must be unique.
            var shown = Content.Items<ElementItemData>().Single(e => e.name == name.text);
            Assert.Same(((ItemsMenu)Host.Get(editor, "objectsMenu")).CurrentSelection, shown);
            Assert.Same(Content.ContentOf<ElementContentData>(shown).sound, Sounds.Last());

            var flower = Content.Items<ElementItemData>()[3];
            PickCategory(editor, "objectCategoriesButtonsGroup", (int)ElementCategory.Plants);
            PickItem((ItemSelectorMenu)Host.Get(editor, "objectsMenu"), 1);
            Assert.Equal("Flor", name.text);
            Assert.Same(Content.ContentOf<ElementContentData>(flower).fullSprite, ((Image)Host.Get(editor, "objectCharacterPreview")).sprite);
            Assert.True(Saves(editor, "saveObjectButton"));
            Person.Click(editor, "saveObjectButton");
            Person.WaitFor<AddCharacterView>();

            var saved = SavedStory.story_characters.Single();
            // slot_index is saved as text and matches the slot opened above.
            Assert.Equal((Content.DatabaseId(flower.id), "3"), (saved.asset.id, saved.slot_index));
            Assert.Equal(File.ReadAllBytes(saved.thumb_url), File.ReadAllBytes(saved.icon_url));
            // An object uses one sprite for its full picture and its thumbnail, so both saved
            // files hold the same bytes.
            Assert.Same(Characters.addedCharacters[3].fullBodySprite, Characters.addedCharacters[3].thumbnailSprite);
        }

        [Fact]
        public void LeavingASingleSheetsCharacterDeletesItAndLeavingTheSlotAgainDeletesNothing()
        {
            var slots = AddObject(AtCharacterSlots(), 0);
            // The editor is loaded as if from the stage, editing a single sheet for slot 0, which
            // already holds the object.
            LoadFromStage(ViewKind.CharacterEditor, characters => (characters.isEditingSingleSheet, characters.nextSlotToAddIndex) = (true, 0));
            Person.Click(Return(Person.WaitFor<CharacterEditorView>()));
            Confirm();
            Assert.NotNull(Person.WaitFor<AddCharacterView>());
            Assert.Empty(SavedStory.story_characters);
            // -1 in storyCharactersIds marks the slot as empty again.
            Assert.Equal(-1, Characters.storyCharactersIds[0]);

            LoadFromStage(ViewKind.CharacterEditor, characters => (characters.isEditingSingleSheet, characters.nextSlotToAddIndex) = (true, 0));
            Person.Click(Return(Person.WaitFor<CharacterEditorView>()));
            Assert.NotNull(Person.WaitFor<AddCharacterView>());
            // With the slot already empty, leaving again must not raise an error screen.
            Assert.Null(Object.FindObjectOfType<ErrorScreenView>());
        }

        [Fact]
        public void ANewCharacterWhoseSaveFailsIsNotKeptWhenThePersonTriesAgainAndLeaves()
        {
            var editor = Open(AtCharacterSlots(), 0);
            // Deleting the story's folder under persistentDataPath/nameCode makes the next save
            // fail.
            Directory.Delete(Path.Combine(Application.persistentDataPath, App.Shared<UserData>().data.nameCode, "story_" + SavedStory.id), true);
            SaveAnimal(editor);
            Person.Click(Person.WaitFor<ErrorScreenView>(), "positiveActionButton");
            Person.Click(Return(Person.WaitFor<CharacterEditorView>()));
            Assert.NotNull(Person.WaitFor<AddCharacterView>());
            // After the failed save and the return, no slot may keep the unsaved character.
            Assert.All(Characters.addedCharacters, Assert.Null);
        }

        [Fact]
        public void ARandomExpressionIsARealOneWhenItsProbabilitiesAreTooFewOrShortOfAHundred()
        {
            // A single entry of 99.6 percent leaves 0.4 percent uncovered. The 2000 seeded draws
            // check that every draw still gives a listed expression, Happy here.
            var probabilities = JsonUtility.FromJson<ExpressionsProbabilities>("{\"probabilities\":[{\"expression\":0,\"probabilityPercentage\":99.6}]}");
            Random.InitState(7);
            Assert.All(Enumerable.Range(0, 2000).Select(_ => probabilities.GetRandomBasedOnProbabilities()), expression => Assert.Equal(CharacterExpression.Happy, expression));
        }
    }
}
