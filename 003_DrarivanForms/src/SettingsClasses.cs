namespace Drarivan.Forms.SettingsClasses
{
}
