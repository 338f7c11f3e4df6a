/*
 * Carries in one object the hall, table, category and product lists, one chosen table and product,
 * and the cart lines, all null until set.
 */
using System.Collections.Generic;
using Lib;

namespace ZalsaTix
{
    public class ViewModel
    {
        public List<frSalon> ListSalon { get; set; }
        public List<frMasa> ListMasa { get; set; }
        public frMasa KayitMasa { get; set; }
        public List<frUrun> ListUrun { get; set; }
        public List<frKategori> ListKategori { get; set; }
        public frUrun KayitUrun { get; set; }
        public List<Sepet> ListeSepet { get; set; }
    }
}
