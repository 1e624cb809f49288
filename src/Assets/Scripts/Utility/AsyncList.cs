/*
 * A list whose additions and removals are staged and applied only when Synchronize is called. This
 * lets callers Add and Remove during a ForEach or foreach over the live elements without changing
 * the list mid-iteration. Find, FindAll, Count and enumeration see only the live elements.
 */
using System;
using System.Collections.Generic;

public class AsyncList<T> : IEnumerable<T>
{
    private List<T> _pendings = new List<T>();
    private List<T> _elements = new List<T>();
    private List<T> _disposables = new List<T>();

    public AsyncList()
    {

    }
    
    public void Add(T obj)
    {
        _pendings.Add(obj);
    }

    public void Remove(T obj)
    {
        if (_pendings.Contains(obj))
        {
            _pendings.Remove(obj);
        }

        // Marks a live element for removal, only once; it stays visible until Synchronize runs.
        if (_elements.Contains(obj) && !_disposables.Contains(obj))
        {
            _disposables.Add(obj);
        }
    }

    public void RemoveAll(Predicate<T> match)
    {
        _pendings.RemoveAll(match);
        // Pending items are dropped at once, while matching live items are marked for removal,
        // skipping any already marked so none is listed twice.
        _disposables.AddRange(_elements.FindAll(item => (!_disposables.Contains(item) && match(item))));
    }

    public void Clear()
    {
        _pendings.Clear();
        _elements.Clear();
        _disposables.Clear();
    }

    public void ForEach(Action<T> action)
    {
        _elements.ForEach(action);
    }

    public T Find(Predicate<T> match)
    {
        return _elements.Find(match);
    }

    public List<T> FindAll(Predicate<T> match)
    {
        return _elements.FindAll(match);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _elements.GetEnumerator();
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _elements.GetEnumerator();
    }

    public int Count
    {
        get { return _elements.Count; }
    }

    public void Synchronize()
    {
        // Removals run before additions. So if an object is removed and then added again before
        // Synchronize, it ends up in the list. List.Remove takes out only the first match of each
        // marked object.
        foreach (var obj in _disposables)
        {
            _elements.Remove(obj);    
        }
        _disposables.Clear();
        foreach (var obj in _pendings)
        {
            _elements.Add(obj);
        }
        _pendings.Clear();
    }
}
