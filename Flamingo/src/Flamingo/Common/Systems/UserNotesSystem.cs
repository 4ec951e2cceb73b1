/*
 * Reads and writes user notes through the data provider, returns them newest first by creation
 * time, and raises UserNotesUpdated after each save or delete.
 */
using Flamingo.Data.BL;
using Flamingo.Data.DAL;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Flamingo.Common.Systems
{
	public class UserNotesSystem
	{
		private DataProvider _dataProvider;

		/// <summary>
		/// Starts with an empty handler, so it can be raised without a null check.
		/// </summary>
		public event Action UserNotesUpdated = () => { };

		public UserNotesSystem(DataProvider dataProvider)
		{
			_dataProvider = dataProvider;
		}

		public IList<UserNote> GetUserNotes()
		{
			return _dataProvider.GetUserNotes().OrderByDescending(x => x.CreationTime).ToList();
		}

		public UserNote GetUserNote(int id)
		{
			return _dataProvider.GetUserNote(id);
		}

		public void SaveUserNote(UserNote note)
		{
			_dataProvider.SaveUserNote(note);
			UserNotesUpdated();
		}

		public void DeleteUserNote(UserNote note)
		{
			_dataProvider.DeleteUserNote(note);
			UserNotesUpdated();
		}
	}
}
