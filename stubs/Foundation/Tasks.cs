// Stand-in for the Foundation library for Unity's task namespace (Foundation.Tasks: UnityTask...). The game only
// imports the namespace and calls none of its types, so the namespace is declared and holds nothing.
namespace Foundation.Tasks
{
}
