/*
 * Lets a single field carry a free-text comment, readable through reflection.
 */
using System;

namespace System
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public  class FieldCommentAttribute : Attribute
    {
        public string Comment { get; set; }
    }
}
