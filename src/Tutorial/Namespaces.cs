// Namespaces that tutorial steps import but whose types are not part of these scripts.
namespace Core.Audio
{
}

namespace SimpleUI.GameMenu
{
}
