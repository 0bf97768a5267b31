/*
 * Read-only lookup of definitions by id. It keeps its own copy of the list it is given.
 */
using System.Collections.Generic;

public class DefinitionLibrary<D> : IData<D> where D : Definition
{
	private List<D> _definitions;

	public DefinitionLibrary(List<D> definitions)
	{
		_definitions = (definitions != null) ? new List<D>(definitions) : new List<D>();
	}

	public D Get(int id)
	{
		// Linear scan: null entries are skipped, the first match wins when ids repeat, and an
		// unknown id returns null.
		for (int i = 0; i < _definitions.Count; i++)
		{
			if (_definitions[i] != null && _definitions[i].id == id)
			{
				return _definitions[i];
			}
		}
		return null;
	}

	public List<D> GetAll()
	{
		// Returns a copy, so callers cannot add to or remove from the library.
		return new List<D>(_definitions);
	}
}
