using System;
using System.Collections.Generic;
using System.Linq;
using PrivaNia.Communication.Model;
using PrivaNia.Example;
using PrivaNia.Presentation;
using PrivaNia.Tests.Stories;
using PrivaNia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Tests.Characters
{
    /// <summary>
    /// A new user's new story "El bosque" at its character slots, and what a person does there
    /// and in the character editor.
    /// </summary>
    public abstract class CharacterTest : StoryTest
    {
        protected AddCharacterView AtCharacterSlots()
        {
            StartApp();
            Register(Person.WaitFor<LoginView>(), "Ana");
            Person.Click(Person.WaitFor<LoginView>(), "continueButton");
            Person.Click(Person.WaitFor<VideoScreenView>(), "actionButton");
            Person.Click(Person.WaitFor<StoryStarterView>(), "startNewStoryButton");
            var namer = Person.WaitFor<StoryNamerView>();
            Person.Type(namer, "nameInputField", "El bosque");
            Person.Click(namer, "continueButton");
            Person.Click(Person.WaitFor<VideoScreenView>(), "actionButton");
            return Person.WaitFor<AddCharacterView>();
        }

        protected StoryCharacters Characters => App.Shared<StoryCharactersData>().data;

        protected static Story SavedStory => Answer<List<Story>>(Loader.GetStories).Single();

        protected static StoryCharacterElement Slot(AddCharacterView slots, int slot) => ((StoryCharacterElement[])Host.Get(slots, "storyCharacterElements"))[slot];

        protected static CharacterEditorView Open(AddCharacterView slots, int slot, string button = "addCharacterButton")
        {
            Person.Click(Slot(slots, slot), button);
            return Person.WaitFor<CharacterEditorView>();
        }

        protected static Button Return(CharacterEditorView editor) => ((Button[])Host.Get(editor, "returnButtons"))[0];

        protected static void Confirm() => Person.Click(Person.WaitFor<ConfirmationScreenView>(), "acceptButton");

        protected static bool Shows(Component view, Enum screen) => ((GameObject[])Host.Get(view, "screens"))[Convert.ToInt32(screen)].activeSelf;

        protected static void Pick(CharacterEditorView editor, BodyType bodyType)
            => Person.Click(((BodyTypeButton[])Host.Get(editor, "bodyTypeButtons"))[(int)bodyType].GetComponent<Button>());

        /// <summary>Clicks a category button, or an item of the page shown, of the editor's part.</summary>
        protected static void PickCategory(Component part, string group, int category)
        {
            Person.Click(((Component)Host.Get(part, group)).GetComponentsInChildren<CategoryButton>()[category].GetComponent<Button>());
            Host.RunFrames(3);
        }

        /// <summary>Turns the item pages until that item shows, and clicks it.</summary>
        protected static void PickItem(ItemSelectorMenu menu, int item)
        {
            SelectorItemButton[] Shown() => menu.GetMenuItems().OfType<SelectorItemButton>().Where(b => b.gameObject.activeInHierarchy).ToArray();
            for (int turn = 0; turn < 10 && Shown().All(b => b.ItemIndex != item); turn++)
            {
                Person.Click(menu, Shown()[0].ItemIndex > item ? "previousButton" : "nextButton");
                Host.RunSeconds(0.5f);
            }
            Person.Click(Shown().Single(b => b.ItemIndex == item).GetComponent<Button>());
            Host.RunFrames(3);
        }

        protected static bool Saves(CharacterEditorView editor, string button) => Person.WaitUntil(() => ((Button)Host.Get(editor, button)).interactable);

        /// <summary>Waits for the humanoid's parts to show on the previewer's body and for saving to be possible.</summary>
        protected static bool Previews(CharacterEditorView editor)
            => Person.WaitUntil(() => Host.Get(Host.Get(editor, "humanoidPreviewer"), "currentlyLoadedBody") != null) && Saves(editor, "saveHumanoidButton");

        /// <summary>The first animal, made in the editor for that slot; back at the slots.</summary>
        protected static AddCharacterView AddObject(AddCharacterView slots, int slot)
        {
            SaveAnimal(Open(slots, slot));
            return Person.WaitFor<AddCharacterView>();
        }

        protected static void SaveAnimal(CharacterEditorView editor)
        {
            Pick(editor, BodyType.Abstract);
            Host.RunFrames(5);
            PickCategory(editor, "objectCategoriesButtonsGroup", (int)ElementCategory.Animals);
            Saves(editor, "saveObjectButton");
            Person.Click(editor, "saveObjectButton");
        }

        /// <summary>An adult with the random set-up the editor makes, in that slot; back at the slots.</summary>
        protected static AddCharacterView AddAdult(AddCharacterView slots, int slot)
        {
            var editor = Open(slots, slot);
            Pick(editor, BodyType.Adult);
            Previews(editor);
            Person.Click(editor, "saveHumanoidButton");
            return Person.WaitFor<AddCharacterView>();
        }

        /// <summary>Loads a view as the navigator loads the next one.</summary>
        protected void Load(ViewKind view)
            => typeof(PrivaNiaNavigator).GetMethod("LoadView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { typeof(ViewKind) }, null)
                .Invoke(App.Navigator, new object[] { view });

        /// <summary>
        /// Loads a view as the navigator does from the stage: in the first stage's edition, with the
        /// story characters as the stage hands them on.
        /// </summary>
        protected void LoadFromStage(ViewKind view, Action<StoryCharacters> handOn)
        {
            var state = Host.Get(App.Navigator, "currentState");
            Host.Set(App.Navigator, "currentState", Enum.Parse(state.GetType(), "FirstImmersiveStage"));
            handOn(Characters);
            Load(view);
        }
    }
}
