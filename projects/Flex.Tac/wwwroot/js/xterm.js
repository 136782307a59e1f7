// The terminals of the pages (XtermExtensions): an xterm Terminal kept on its element, fitted to it.
window.flexXterm = {
    create: function (element) {
        var terminal = new Terminal({ convertEol: true, scrollback: 10000 });
        var fit = new FitAddon.FitAddon();
        terminal.loadAddon(fit);
        terminal.open(element);
        fit.fit();
        window.addEventListener('resize', function () { fit.fit(); });
        element.terminal = terminal;
    },
    write: function (element, line) {
        if (element && element.terminal) {
            element.terminal.writeln(line);
        }
    }
};
