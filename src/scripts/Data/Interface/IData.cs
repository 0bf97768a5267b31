using System.Collections.Generic;

/// <summary>
/// Generic lookup contract for Definition subtypes: fetch one by integer id, or all as a list.
/// </summary>
internal interface IData<D> where D : Definition
{
  D Get(int id);
  List<D> GetAll();
}
