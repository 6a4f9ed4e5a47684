namespace ALSATO
{
}
