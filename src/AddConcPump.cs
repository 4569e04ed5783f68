using AMS.Profile;
using System.Timers;
using System.Windows.Forms;
using HERO_Utilities;
using HERO_UnitText;

namespace Formula
{
    using System.Windows.Forms;
}
