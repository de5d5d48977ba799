/*
 * Compares two lists and returns what must be added and removed to turn the old state into the new
 * one. Null entries in either list are skipped. Membership uses Contains, so it follows the
 * element type's equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core {
    public static class StateTransition {
        public struct Actions<T> {
    		public Actions(IList<T> add, IList<T> remove) : this() {
    			this.add = add;
    			this.remove = remove;
    		}

    		public IList<T> add { get; private set; }
    		public IList<T> remove { get; private set; }
    	}

    	/// <summary>
    	/// Example: old [a, b] and new [b, c] give remove [a] and add [c]; old [a, a] and an empty
    	/// new list give remove [a, a].
    	/// </summary>
    	public static Actions<T> transit<T>(IList<T> oldState, IList<T> newState) {
    		List<T> add = new List<T>();
    		List<T> remove = new List<T>();
    
    		foreach( T object_ in oldState ) {
                if( object.ReferenceEquals( object_, null ) )
                    continue;

    			if( newState.Contains(object_) )
    				continue;

    			remove.Add(object_);
    		}

    		foreach( T object_ in newState ) {
                if( object.ReferenceEquals( object_, null ) )
                    continue;

    			if( oldState.Contains(object_) )
    				continue;

    			add.Add(object_);
    		}

    		return new Actions<T>(add, remove);
    	}
    }
}
