/*
 * Declares an empty internal class in the menufont namespace.
 */
using Ralrator;

namespace Ralrator.menufont
{
	class MenuTileset
	{
	}
}
