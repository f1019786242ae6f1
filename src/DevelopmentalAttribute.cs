/*
 * Declares an empty attribute with no members, usable only as a marker.
 */
using System;

class DevelopmentalAttribute : Attribute {
}
