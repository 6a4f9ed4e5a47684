using System.Diagnostics.CodeAnalysis;

namespace RJ1.MetaGame
{
}
