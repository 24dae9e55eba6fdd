/*
 * Generic serializable container around a list of items that starts empty; Add appends to
 * whichever list Elements currently holds.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElementImportExport.Models
{
    [Serializable]
    public class GroupElements<T>
    {
        private List<T> elements = new List<T>();
        public List<T> Elements
        { 
            get 
            { 
                return elements; 
            }
            set 
            { 
                elements = value; 
            } 
        }

        /// <summary>
        /// If Elements has been set to null, this call throws.
        /// </summary>
        public void Add(T el)
        {
            elements.Add(el);
        }
    }
}
