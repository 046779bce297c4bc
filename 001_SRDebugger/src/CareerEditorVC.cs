/*
 * Setup copies a career term into seven input fields, and Save sends their text back to the
 * character data. Setup also stores the term it was given, so Setup must run first: Save then
 * edits that term in place, or adds a new term when Setup was given null. Outcomes and events are
 * shown as the text blocks the term builds from them, and they go back to the character data as
 * the raw edited text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor for one career term; a null term means a new entry, added on Save.
/// </summary>
public class CareerEditorVC : UpdatableVC
{
    [SerializeField]
    private InputField _nameInput;
    [SerializeField]
    private InputField _assignmentInput;
    [SerializeField]
    private InputField _titleInput;
    [SerializeField]
    private InputField _rankInput;
    [SerializeField]
    private InputField _outcomesInput;
    [SerializeField]
    private InputField _eventsInput;
    [SerializeField]
    private InputField _notesInput;

    /// <summary>
    /// Only Setup sets this, and Save never clears it. After a Setup(null), each further Save with
    /// no new Setup adds another term.
    /// </summary>
    private TermDM _selectedTerm;

    public void Setup(TermDM term) {
        _selectedTerm = term;
        if (term != null) {
            _nameInput.text = term.Name ?? string.Empty;
            _assignmentInput.text = term.Assignment ?? string.Empty;
            _titleInput.text = term.Title;
            _rankInput.text = term.Rank;
            _outcomesInput.text = term.OutcomesAsText();
            _eventsInput.text = term.EventsAsText();
            _notesInput.text = term.Notes;
        } else {
            // Clearing every field keeps the text of a term edited earlier out of the new entry.
            _nameInput.text = string.Empty;
            _assignmentInput.text = string.Empty;
            _titleInput.text = string.Empty;
            _rankInput.text = string.Empty;
            _outcomesInput.text = string.Empty;
            _eventsInput.text = string.Empty;
            _notesInput.text = string.Empty;
        }
    }

    /// <summary>
    /// Edits the term given to Setup in place; without one a new term is added.
    /// </summary>
    public void Save() {
        if (_selectedTerm != null) {
            DataModel.Character.OverwriteTerm(_selectedTerm, _nameInput.text, _assignmentInput.text, _titleInput.text,
                _rankInput.text, _outcomesInput.text, _eventsInput.text, _notesInput.text);
        } else {
            DataModel.Character.AddTerm(_nameInput.text, _assignmentInput.text, _titleInput.text,
                _rankInput.text, _outcomesInput.text, _eventsInput.text, _notesInput.text);
        }
    }
}
