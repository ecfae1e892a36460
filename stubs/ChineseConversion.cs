// STAND-IN: the Simplified/Traditional Chinese conversion of the platform (the one behind
// App.Codes.Class50) is not supported on Mono. This small character table does the work for the
// common characters in it; a character not in the table is left as it is.
using System.Collections.Generic;
using System.Text;

namespace Stubs
{
    public static class ChineseConversion
    {
        // Traditional characters and, at the same positions, their simplified forms. Only pairs
        // that map one to one in both directions are listed.
        private const string Traditional =
            "國們會來個為說對這過學經電動開關從長體問題現實點無見東車門馬書號業產萬與專兩嚴亞" +
            "價優傳億華單圖場報壓夢寫將導層歲廣張強歸總應戰擊數斷濟機權歡氣漢獨環畫盡稱積筆節" +
            "簡紀紅級納純紙組結給統絲綠線練編織繼續網羅義習聞聯聲職腦興舊藝藥處術衛裝親觀規視" +
            "覺計訊記設許話語認誤請論證識議讀變讓貝負財貨質購資賽贊輕較載輸轉辦農運進遠適選邊" +
            "還鐵銀錢錯鍵間閱陽際陳隊難雙雞離靈韓頁項順須預領頭顏願類顯風飛飯館驗魚鳥麥黃齊龍" +
            "龜愛灣蘇團種當務區醫樂樣橋歐燈爺犧獎";
        private const string Simplified =
            "国们会来个为说对这过学经电动开关从长体问题现实点无见东车门马书号业产万与专两严亚" +
            "价优传亿华单图场报压梦写将导层岁广张强归总应战击数断济机权欢气汉独环画尽称积笔节" +
            "简纪红级纳纯纸组结给统丝绿线练编织继续网罗义习闻联声职脑兴旧艺药处术卫装亲观规视" +
            "觉计讯记设许话语认误请论证识议读变让贝负财货质购资赛赞轻较载输转办农运进远适选边" +
            "还铁银钱错键间阅阳际陈队难双鸡离灵韩页项顺须预领头颜愿类显风飞饭馆验鱼鸟麦黄齐龙" +
            "龟爱湾苏团种当务区医乐样桥欧灯爷牺奖";

        private static readonly Dictionary<char, char> toSimplified = Build(Traditional, Simplified);
        private static readonly Dictionary<char, char> toTraditional = Build(Simplified, Traditional);

        public static string ToSimplified(string text)
        {
            return Map(text, toSimplified);
        }

        public static string ToTraditional(string text)
        {
            return Map(text, toTraditional);
        }

        private static Dictionary<char, char> Build(string from, string to)
        {
            Dictionary<char, char> map = new Dictionary<char, char>();
            for (int i = 0; i < from.Length; i++)
            {
                map[from[i]] = to[i];
            }
            return map;
        }

        private static string Map(string text, Dictionary<char, char> map)
        {
            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                char mapped;
                builder.Append(map.TryGetValue(c, out mapped) ? mapped : c);
            }
            return builder.ToString();
        }
    }
}
