/*
 * Declares an interface with no members, so implementing it adds no methods.
 */
using System;
using System.Windows.Forms;

namespace Ralrator.events
{
    public interface EventEditorInterface
    {
    }
}
