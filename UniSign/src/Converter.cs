/*
 * Declares an empty public Converter class in UniSign with no members.
 */
using System;

namespace UniSign
{
    public class Converter
    {
    }
}
