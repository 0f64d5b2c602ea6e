/*
 * Collects a first name, last name, email and gender in a form and appends them as one
 * comma-separated line to a text file in the app's persistent data folder. SavePerson checks that
 * every required field is filled and that the email looks plausible, and shows a timed flash when
 * either check fails. After a save, or when leaving by the menu button, the form is cleared and
 * the game goes to the main menu. Tab and Shift+Tab move focus along the selectables' down and up
 * navigation links.
 */
using System.IO;
using System.Linq;
using CydaNix.UI.Dialogue;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evdarel
{
    public class SignUpScreen : MonoBehaviour
    {
        public string SafeFileName = "GDC17_People";

        private string fileExtension = ".txt";

        public InputField FirstName;
        public InputField LastName;
        public InputField EMail;
        public InputField[] RequiredTextFields;

        private InputField emailField;

        public ToggleGroup Gender;

        private string fullPathToFile
        {
            // The file is SafeFileName plus ".txt" inside Application.persistentDataPath. Setting
            // a different SafeFileName in the inspector writes to a separate file.
            get { return Application.persistentDataPath + "/" + SafeFileName + fileExtension; }
        }

        public void OnEnable()
        {
        }

        public void OnDisable()
        {
        }

        bool validateEmail(string input)
        {
            var valid = true;
            if (!input.Contains("@") || !input.Contains("."))
            {
                valid = false;
            }
            return valid;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Tab does nothing unless the focused object has a Selectable. Tab follows its
                // explicit down neighbour and Shift+Tab its up neighbour, and nothing happens when
                // that neighbour is unset.
                if (EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>() == null)
                {
                    return;
                }
                if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
                {
                    var nav = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().navigation;
                    if (nav.selectOnDown != null)
                    {
                        var next = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().navigation;
                        next.selectOnDown.Select();
                    }
                }
                else
                {
                    var nav = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().navigation;
                    if (nav.selectOnUp != null)
                    {
                        EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().navigation.selectOnUp.Select();
                    }
                }
            }
        }

        bool validate()
        {
            var valid = true;
            // A required field fails only when its text is exactly empty, so text of only spaces
            // counts as filled.
            var invalidFields = (from f in RequiredTextFields.ToList() where (f.text == string.Empty) select f).ToList();
            if (invalidFields.Count > 0)
            {
                var fieldString = GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_FIELD");
                var areString = GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_IS");
                // The message uses the singular FIELD/IS snippets for one missing field and the
                // plural FIELDS/ARE snippets for two or more.
                if (invalidFields.Count > 1)
                {
                    fieldString = GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_FIELDS");
                    areString = GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_ARE");
                }
                valid = false;
                var d = new AnnouncerDetails();
                d.time = 4.0f;
                var names = string.Empty;
                // The GameObject names of the fields are joined with ", ". For example, empty
                // FirstName and EMail fields give "FirstName, EMail".
                for (var i = 0; i < invalidFields.Count; i++)
                {
                    names += invalidFields[i].name;
                    if (i < invalidFields.Count - 1)
                    {
                        names += ", ";
                    }
                }
                d.announcement = string.Format(GameView.Instance.LanguageManager.Get("MODAL_TEXT_ANNOUNCEMENT_SIGNUPFIELDSREQUIRED"), fieldString, names, areString);
                d.isRaw = true;
                Announcer.Instance.ShowFlash(d);
            }
            else if (!validateEmail(EMail.text))
            {
                // The email is checked only when all required fields are filled, so each attempt
                // shows at most one flash.
                valid = false;
                Announcer.Instance.ShowFlash("MODAL_TEXT_ANNOUNCEMENT_EMAILINVALID", false);
            }
            return valid;
        }

        public void SavePerson()
        {
            if (validate())
            {
                var genderString = string.Empty;
                // Gender is the name of the first active toggle, or empty when no toggle is on.
                if (Gender.ActiveToggles().FirstOrDefault() != null)
                {
                    genderString = Gender.ActiveToggles().FirstOrDefault().name;
                }
                // The line holds first name, last name, email and gender in that order, with the
                // text written as typed and no quoting.
                var person = FirstName.text + "," + LastName.text + "," + EMail.text + "," + genderString;
                WriteToFile(person);
                Reset();
                GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
            }
        }

        void Reset()
        {
            FirstName.text = string.Empty;
            LastName.text = string.Empty;
            EMail.text = string.Empty;
            var t = Gender.GetComponentsInChildren<Toggle>();
            foreach (var i in t)
            {
                i.isOn = false;
            }
        }

        public void ButtonMainMenu()
        {
            Reset();
            GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
        }

        public void WriteToFile(string newData)
        {
            // A new file is created with the first line and later calls append, so earlier lines
            // are kept and each call adds exactly one line.
            if (!File.Exists(fullPathToFile))
            {
                // Create a file to write to. 
                using (var sw = File.CreateText(fullPathToFile))
                {
                    sw.WriteLine(newData);
                }
            }
            else
            {
                using (var sw = File.AppendText(fullPathToFile))
                {
                    sw.WriteLine(newData);
                }
            }
        }
    }
}
